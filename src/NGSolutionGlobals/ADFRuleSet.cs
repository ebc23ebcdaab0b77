/*
 * A named list of ADF rules, kept in the order ADFParaCat.MemoryRefresh walks them.
 */
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class ADFRuleSet
    {
        public ADFRuleSet(int index, string name, ref ADFGlobalData globalData)
        {
            Name = name;
        }

        public string Name { get; set; }

        public List<ADFRule> Rules { get; set; } = new List<ADFRule>();
    }
}
