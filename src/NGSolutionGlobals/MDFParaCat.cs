using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class MDFParaCat
    {
        public MDFParaCat(MDFGlobalData globalData, Dictionary<int, MDFRuleSet> ruleSets, int bufferSize)
        {
        }

        public event MDFParaCat.MemoryChangeDelegate MemoryChangeDelegateEvent;

        public double DecodeTimeMDF { get; set; }

        public bool DiscardBarcodeNotWithInPatternMatch { get; set; }

        public MDFGlobalData GlobalData { get; set; }

        public bool IsAllBarcodesWithInSingleFrame { get; set; }

        public MDFPreferredSymbol PreferredSymbol { get; set; }

        public void RemoveEmptyRules()
        {
            throw new NotImplementedException();
        }

        public Dictionary<int, MDFRuleSet> RuleSets { get; set; }

        public bool UndecodableRulesPresent { get; set; }

        public bool IsDefault { get; set; }

        public bool IsPSDefault()
        {
            throw new NotImplementedException();
        }

        public bool IsRulesPresentInHexBuffer { get; set; }

        public GlobalEnumerations.DataFormattingSettings MDFSetting { get; set; }

        public delegate void MemoryChangeDelegate(ref MDFParaCat mdfParaCat);
    }
}
