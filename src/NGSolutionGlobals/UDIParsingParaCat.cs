using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class UDIParsingParaCat
    {
        public event UDIParsingParaCat.MemoryChangeDelegate MemoryChangeDelegateEvent;

        public int DiscardBarcodesNotMatchingWithUdiRuleValue { get; set; }

        public IUDIParsingGlobalData GlobalData { get; set; }

        public UDIParsingParaCat(IUDIParsingGlobalData globalData, Dictionary<int, UDIStandard> parsingStandards, int bufferSize)
        {
        }

        public List<UDIOtherSettingsOption> DecimalPointContentOptions { get; set; }

        public List<UDIOtherSettingsOption> DiscardBarcodesOptions { get; set; }

        public GlobalEnumerations.DataFormattingSettings UDISetting { get; set; }

        public bool IsDefault { get; set; }

        public bool IsRulesPresentInHexBuffer { get; set; }

        public UDIStandard SelectedParsingStandard { get; set; }

        public bool IncludeNumberInAI { get; set; }

        public bool IncludeParanthesisInAI { get; set; }

        public Dictionary<int, UDIStandard> ParsingStandards { get; set; }

        public double PrioritizationTime { get; set; }

        public void ReorderRules()
        {
            throw new NotImplementedException();
        }

        public int ReplaceDecimalPointsValue { get; set; }

        public double SessionTimeOut { get; set; }

        public bool UndecodableRulesPresent { get; set; }

        public delegate void MemoryChangeDelegate(ref UDIParsingParaCat udiParaCat);
    }
}
