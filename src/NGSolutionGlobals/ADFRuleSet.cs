using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class ADFRuleSet
    {
        public ADFRuleSet(int index, string name, ref ADFGlobalData globalData)
        {
        }

        public string Name { get; set; }

        public List<ADFRule> Rules { get; set; }
    }
}
