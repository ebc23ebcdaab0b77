/*
 * A group's key codes, keyed by their string name.
 */
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class ADFKeyCodeGroup
    {
        public Dictionary<string, ADFKeyCode> KeyCodes { get; set; } = new Dictionary<string, ADFKeyCode>();
    }
}
