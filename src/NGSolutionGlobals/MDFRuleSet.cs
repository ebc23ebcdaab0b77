using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class MDFRuleSet
    {
        public MDFRuleSet(bool isEnabled, int index, string name, ref MDFGlobalData globalData, string attributeID)
        {
        }

        public string AttributeID { get; set; }

        public string CustomName { get; set; }

        public int Index { get; set; }

        public bool IsEnabled { get; set; }

        public string Name { get; set; }

        public string Prefix { get; set; }

        public List<MDFRule> Rules { get; set; }

        public string Suffix { get; set; }

        public void AddRule(ref MDFRule rule)
        {
            throw new NotImplementedException();
        }

        public bool IsValid { get; set; }
    }
}
