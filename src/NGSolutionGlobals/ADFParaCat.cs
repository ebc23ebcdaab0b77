using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class ADFParaCat
    {
        public ADFParaCat(ADFGlobalData globalData)
        {
        }

        public GlobalEnumerations.DataFormattingSettings ADFSetting { get; set; }

        public ADFGlobalData GlobalData { get; set; }

        public bool IsPrefixSuffixRequired { get; set; }

        public void MemoryRefresh()
        {
            throw new NotImplementedException();
        }

        public ADFKeyCode Prefix { get; set; }

        public ADFKeyCode PrefixDefault { get; set; }

        public GlobalEnumerations.PrefixSuffixSettings PrefixSuffixSetting { get; set; }

        public Dictionary<int, ADFRuleSet> RuleSets { get; set; }

        public void SetADFSettingsWithoutReset(GlobalEnumerations.DataFormattingSettings setting)
        {
            throw new NotImplementedException();
        }

        public ADFKeyCode Suffix1 { get; set; }

        public ADFKeyCode Suffix1Default { get; set; }

        public ADFKeyCode Suffix2 { get; set; }

        public ADFKeyCode Suffix2Default { get; set; }

        public bool SupportSuffix2 { get; set; }
    }
}
