/*
 * A named rule set with its index, enable flag, prefix, suffix and rules; the text fields start as
 * empty strings rather than null.
 */
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class MDFRuleSet
    {
        public MDFRuleSet(bool isEnabled, int index, string name, ref MDFGlobalData globalData, string attributeID)
        {
            IsEnabled = isEnabled;
            Index = index;
            Name = name;
            AttributeID = attributeID;
        }

        /// <summary>The parameter that enables the rule set on the scanner.</summary>
        public string AttributeID { get; set; }

        public string CustomName { get; set; } = "";

        public int Index { get; set; }

        public bool IsEnabled { get; set; }

        public string Name { get; set; }

        public string Prefix { get; set; } = "";

        public List<MDFRule> Rules { get; set; } = new List<MDFRule>();

        public string Suffix { get; set; } = "";

        /// <summary>
        /// Appends without checking for duplicates, so the same rule object can be added twice.
        /// </summary>
        public void AddRule(ref MDFRule rule)
        {
            Rules.Add(rule);
        }

        /// <summary>
        /// True as soon as any rule is present, even an empty one.
        /// </summary>
        public bool IsValid
        {
            get { return Rules.Count > 0; }
        }
    }
}
