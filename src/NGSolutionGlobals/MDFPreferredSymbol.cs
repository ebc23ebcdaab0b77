using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class MDFPreferredSymbol
    {
        public List<int> BarcodeLength { get; set; }

        public int CodeLengthSelection { get; set; }

        public bool IsEnabled { get; set; }

        public bool IsOverridenByMDF { get; set; }

        public bool IsValid { get; set; }

        public int PriorotizationTime { get; set; }

        public List<BarcodeList> SelectedBarcodes { get; set; }

        public List<string> StringToMatch { get; set; }

        public int StringToMatchPosition { get; set; }

        public int StringToMatchSelection { get; set; }
    }
}
