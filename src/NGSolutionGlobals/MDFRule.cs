/*
 * One MDF rule: the criteria it matches on, such as barcodes, lengths and strings, the actions it
 * runs, and what it outputs on a match or a miss. Its lists start empty.
 */
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class MDFRule
    {
        public MDFRule(ref MDFGlobalData globalData)
        {
        }

        public List<int> BarcodeLength { get; set; } = new List<int>();

        public int CodeLengthSelection { get; set; }

        public int Index { get; set; }

        public List<MDFAction> MDFActions { get; set; } = new List<MDFAction>();

        public string Name { get; set; }

        public int OutputIfMatch { get; set; }

        public int OutputIfNotMatch { get; set; }

        public bool PatternMatch { get; set; }

        public List<BarcodeList> SelectedBarcodes { get; set; } = new List<BarcodeList>();

        public List<string> StringToMatch { get; set; } = new List<string>();

        public int StringToMatchPosition { get; set; }

        public int StringToMatchSelection { get; set; }

        /// <summary>A rule with no criteria and no actions does nothing.</summary>
        public bool IsEmpty
        {
            // Name, Index, PatternMatch and the Output settings are not checked, so a rule with
            // only those set still counts as empty, and RemoveEmptyRules drops it.
            get { return SelectedBarcodes.Count == 0 && BarcodeLength.Count == 0 && StringToMatch.Count == 0 && MDFActions.Count == 0; }
        }
    }
}
