using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class DLParsingRule
    {
        public string RuleName { get; set; }

        /// <summary>The action codes of the rule, in the order the scanner applies them.</summary>
        public List<int> Actions { get; set; } = new List<int>();
    }
}
