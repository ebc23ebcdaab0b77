using System;
using System.Collections.Generic;
using NGSolutionGlobals;

namespace NGADFMachine
{
    public class ADFRuleLibrary
    {
        public static ADFRuleLibrary Instance { get; set; }

        public string GetNewADFRuleName(string name, List<ADFRule> masterRuleList)
        {
            throw new NotImplementedException();
        }
    }
}
