using System.Collections.Generic;
using System.Linq;

namespace NGSolutionGlobals
{
    /// <summary>
    /// The UDI parsing of a scanner: its parsing standards and settings, written to buffer parameter 834.
    /// </summary>
    public class UDIParsingParaCat
    {
        private Dictionary<int, UDIStandard> _parsingStandards;

        public event UDIParsingParaCat.MemoryChangeDelegate MemoryChangeDelegateEvent;

        public int DiscardBarcodesNotMatchingWithUdiRuleValue { get; set; }

        public IUDIParsingGlobalData GlobalData { get; set; }

        public UDIParsingParaCat(IUDIParsingGlobalData globalData, Dictionary<int, UDIStandard> parsingStandards, int bufferSize)
        {
            GlobalData = globalData;
            _parsingStandards = parsingStandards;
            BufferSize = bufferSize;
            DecimalPointContentOptions = Enumerable.Range(0, 3).Select(o => new UDIOtherSettingsOption { Value = o, IsSelected = o == 0 }).ToList();
            DiscardBarcodesOptions = Enumerable.Range(0, 2).Select(o => new UDIOtherSettingsOption { Value = o, IsSelected = o == 0 }).ToList();
        }

        public int BufferSize { get; private set; }

        /// <summary>The bytes the standards take in the buffer, as the FlexiScript manager counts them.</summary>
        public int MemoryUsed { get; set; }

        /// <summary>Keep the decimal point (0), replace it by a comma (1) or remove it (2).</summary>
        public List<UDIOtherSettingsOption> DecimalPointContentOptions { get; set; }

        /// <summary>Transmit (0) or discard (1) barcodes that match no standard.</summary>
        public List<UDIOtherSettingsOption> DiscardBarcodesOptions { get; set; }

        public GlobalEnumerations.DataFormattingSettings UDISetting { get; set; }

        public bool IsDefault
        {
            get { return !UndecodableRulesPresent && ParsingStandards.Values.All(o => !o.IsEnabled && o.DataSet.Count == 0); }
        }

        public bool IsRulesPresentInHexBuffer { get; internal set; }

        public UDIStandard SelectedParsingStandard
        {
            get { return ParsingStandards.Values.FirstOrDefault(o => o.IsEnabled) ?? ParsingStandards.Values.FirstOrDefault(); }
        }

        public bool IncludeNumberInAI { get; set; }

        public bool IncludeParanthesisInAI { get; set; }

        public Dictionary<int, UDIStandard> ParsingStandards
        {
            get { return _parsingStandards; }
            set
            {
                _parsingStandards = value;
                RaiseMemoryChange();
            }
        }

        public double PrioritizationTime { get; set; }

        /// <summary>Puts the fields of each standard in the order of their index and numbers them from 0.</summary>
        public void ReorderRules()
        {
            foreach (UDIStandard standard in ParsingStandards.Values)
            {
                standard.DataSet = standard.DataSet.OrderBy(o => o.Index).ToList();
                for (int i = 0; i < standard.DataSet.Count; i++)
                {
                    standard.DataSet[i].Index = i;
                }
            }
            RaiseMemoryChange();
        }

        public int ReplaceDecimalPointsValue { get; set; }

        public double SessionTimeOut { get; set; }

        public bool UndecodableRulesPresent { get; set; }

        private void RaiseMemoryChange()
        {
            UDIParsingParaCat self = this;
            MemoryChangeDelegateEvent?.Invoke(ref self);
        }

        public delegate void MemoryChangeDelegate(ref UDIParsingParaCat udiParaCat);
    }
}
