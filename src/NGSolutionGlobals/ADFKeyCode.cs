using System;

namespace NGSolutionGlobals
{
    public class ADFKeyCode
    {
        public int KeyCodeASCII { get; set; }
    }
}
