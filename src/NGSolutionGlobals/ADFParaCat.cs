using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class ADFParaCat
    {
        private GlobalEnumerations.DataFormattingSettings adfSetting;

        public ADFParaCat(ADFGlobalData globalData)
        {
            GlobalData = globalData;
        }

        /// <summary>
        /// Choosing a data format puts the prefix and suffixes back to the scanner's defaults
        /// </summary>
        public GlobalEnumerations.DataFormattingSettings ADFSetting
        {
            get { return adfSetting; }
            set
            {
                adfSetting = value;
                Prefix = PrefixDefault;
                Suffix1 = Suffix1Default;
                Suffix2 = Suffix2Default;
            }
        }

        public ADFGlobalData GlobalData { get; set; }

        public bool IsPrefixSuffixRequired { get; set; }

        /// <summary>
        /// Marks the valid rules that no longer fit the scanner's ADF buffer, in the order the buffer holds them
        /// (a rule takes a length byte, a rule-set byte and its actions; the buffer ends with one zero byte)
        /// </summary>
        public void MemoryRefresh()
        {
            int used = 1;
            foreach (ADFRuleSet ruleSet in RuleSets.Values)
            {
                foreach (ADFRule rule in ruleSet.Rules)
                {
                    rule.FitsBuffer = true;
                    if (rule.IsValid)
                    {
                        rule.FitsBuffer = used + rule.ActionBytes + 2 <= GlobalData.BufferSize;
                        used += rule.FitsBuffer ? rule.ActionBytes + 2 : 0;
                    }
                }
            }
        }

        public ADFKeyCode Prefix { get; set; }

        public ADFKeyCode PrefixDefault { get; set; }

        public GlobalEnumerations.PrefixSuffixSettings PrefixSuffixSetting { get; set; }

        public Dictionary<int, ADFRuleSet> RuleSets { get; set; } = new Dictionary<int, ADFRuleSet>();

        public void SetADFSettingsWithoutReset(GlobalEnumerations.DataFormattingSettings setting)
        {
            adfSetting = setting;
        }

        public ADFKeyCode Suffix1 { get; set; }

        public ADFKeyCode Suffix1Default { get; set; }

        public ADFKeyCode Suffix2 { get; set; }

        public ADFKeyCode Suffix2Default { get; set; }

        public bool SupportSuffix2 { get; set; }
    }
}
