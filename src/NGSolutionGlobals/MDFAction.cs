/*
 * One action of an MDF rule: its tag and data type, with its value held as a number or as strings.
 */
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class MDFAction
    {
        public List<string> CurrentStringValueList { get; set; } = new List<string>();

        public int CurrentValue { get; set; }

        public string DataType { get; set; }

        public string MDFTag { get; set; }
    }
}
