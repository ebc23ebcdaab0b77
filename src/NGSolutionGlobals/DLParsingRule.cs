using System;

namespace NGSolutionGlobals
{
    public class DLParsingRule
    {
        public string RuleName { get; set; }
    }
}
