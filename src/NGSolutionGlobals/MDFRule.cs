using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class MDFRule
    {
        public MDFRule(ref MDFGlobalData globalData)
        {
        }

        public List<int> BarcodeLength { get; set; }

        public int CodeLengthSelection { get; set; }

        public int Index { get; set; }

        public List<MDFAction> MDFActions { get; set; }

        public string Name { get; set; }

        public int OutputIfMatch { get; set; }

        public int OutputIfNotMatch { get; set; }

        public bool PatternMatch { get; set; }

        public List<BarcodeList> SelectedBarcodes { get; set; }

        public List<string> StringToMatch { get; set; }

        public int StringToMatchPosition { get; set; }

        public int StringToMatchSelection { get; set; }
    }
}
