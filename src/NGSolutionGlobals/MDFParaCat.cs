/*
 * Holds a scanner's MDF settings: the rule sets keyed by int, a preferred symbol, the buffer size
 * and flags. RemoveEmptyRules prunes rules and then raises MemoryChangeDelegateEvent, whose
 * handler, such as FlexiScriptManager.RefreshMemory, sets MemoryUsed again.
 */
using System.Collections.Generic;
using System.Linq;

namespace NGSolutionGlobals
{
    /// <summary>
    /// The multicode data formatting (MDF) of a scanner: preferred symbol and rule sets, written to buffer parameter 834.
    /// </summary>
    public class MDFParaCat
    {
        public MDFParaCat(MDFGlobalData globalData, Dictionary<int, MDFRuleSet> ruleSets, int bufferSize)
        {
            GlobalData = globalData;
            RuleSets = ruleSets;
            BufferSize = bufferSize;
        }

        public event MDFParaCat.MemoryChangeDelegate MemoryChangeDelegateEvent;

        public int BufferSize { get; private set; }

        /// <summary>The bytes the rules take in the buffer, as the FlexiScript manager counts them.</summary>
        public int MemoryUsed { get; set; }

        public double DecodeTimeMDF { get; set; }

        public bool DiscardBarcodeNotWithInPatternMatch { get; set; }

        public MDFGlobalData GlobalData { get; set; }

        public bool IsAllBarcodesWithInSingleFrame { get; set; }

        public MDFPreferredSymbol PreferredSymbol { get; set; } = new MDFPreferredSymbol();

        public void RemoveEmptyRules()
        {
            foreach (MDFRuleSet ruleSet in RuleSets.Values)
            {
                ruleSet.Rules.RemoveAll(o => o.IsEmpty);
            }
            // C# does not allow this to be passed by ref inside a class, so a local copy of the
            // reference is passed; a handler that reassigns it does not replace this object.
            MDFParaCat self = this;
            MemoryChangeDelegateEvent?.Invoke(ref self);
        }

        public Dictionary<int, MDFRuleSet> RuleSets { get; set; }

        public bool UndecodableRulesPresent { get; set; }

        /// <summary>
        /// A rule set that holds only empty rules still counts as valid here, so call
        /// RemoveEmptyRules first when such rules should not count.
        /// </summary>
        public bool IsDefault
        {
            get { return !UndecodableRulesPresent && !RuleSets.Values.Any(o => o.IsValid) && IsPSDefault(); }
        }

        /// <summary>
        /// Only IsEnabled and the three lists are checked; the int settings may differ and the
        /// symbol still counts as default.
        /// </summary>
        public bool IsPSDefault()
        {
            return !PreferredSymbol.IsEnabled && PreferredSymbol.SelectedBarcodes.Count == 0 &&
                PreferredSymbol.BarcodeLength.Count == 0 && PreferredSymbol.StringToMatch.Count == 0;
        }

        /// <summary>
        /// Only this assembly can set it; FlexiScriptManager.Process sets it before decoding the
        /// buffer.
        /// </summary>
        public bool IsRulesPresentInHexBuffer { get; internal set; }

        public GlobalEnumerations.DataFormattingSettings MDFSetting { get; set; }

        public delegate void MemoryChangeDelegate(ref MDFParaCat mdfParaCat);
    }
}
