/*
 * Settings of MDF's preferred symbol: the barcodes, lengths and strings to match, with their
 * selections, plus PriorotizationTime. The lists start empty, and IsValid checks only that some
 * barcode is selected.
 */
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class MDFPreferredSymbol
    {
        public List<int> BarcodeLength { get; set; } = new List<int>();

        public int CodeLengthSelection { get; set; }

        public bool IsEnabled { get; set; }

        public bool IsOverridenByMDF { get; set; }

        public bool IsValid
        {
            get { return SelectedBarcodes.Count > 0; }
        }

        public int PriorotizationTime { get; set; }

        public List<BarcodeList> SelectedBarcodes { get; set; } = new List<BarcodeList>();

        public List<string> StringToMatch { get; set; } = new List<string>();

        public int StringToMatchPosition { get; set; }

        public int StringToMatchSelection { get; set; }
    }
}
