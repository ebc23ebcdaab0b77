using System.Collections.Generic;
using System.Linq;
using NGSolutionGlobals;

namespace NGADFMachine
{
    public class ADFRuleLibrary
    {
        public static ADFRuleLibrary Instance { get; } = new ADFRuleLibrary();

        /// <summary>
        /// The name itself when no rule has it, else the name with the first free number: "Name (1)", "Name (2)"…
        /// </summary>
        public string GetNewADFRuleName(string name, List<ADFRule> masterRuleList)
        {
            string newName = name;
            for (int i = 1; masterRuleList.Any(r => r.Name == newName); i++)
            {
                newName = name + " (" + i + ")";
            }
            return newName;
        }
    }
}
