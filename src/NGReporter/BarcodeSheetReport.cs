using System.Collections.Generic;
using ZXing;

namespace NGReporter
{
    /// <summary>
    /// A report that prints barcodes: the barcode sizes offered and chosen, and captions under the barcodes.
    /// </summary>
    public abstract class BarcodeSheetReport : ReportBase
    {
        private int milSizeIndex;

        protected BarcodeSheetReport()
        {
            IncludeCaptions = true;
        }

        public bool IncludeCaptions { get; set; }

        public Dictionary<string, object> GetBarcodeFormats()
        {
            return BarcodeGenerator.GetMilSizes();
        }

        public void SetMilSize(int milSizeIndex)
        {
            this.milSizeIndex = milSizeIndex;
        }

        /// <summary>
        /// The chosen barcode size in mils, or defaultMil while the default size is chosen.
        /// </summary>
        protected double MilSize(double defaultMil)
        {
            double mil = BarcodeGenerator.MilSize(milSizeIndex);
            return mil > 0 ? mil : defaultMil;
        }

        /// <summary>
        /// Encodes data at the given size, narrowed to the printable width if it is wider.
        /// </summary>
        private protected static PrintedBarcode Fit(string data, BarcodeFormat format, double mil, double height, double width)
        {
            PrintedBarcode barcode = BarcodeGenerator.Encode(data, format, mil, height);
            return barcode.Width <= width ? barcode : BarcodeGenerator.Encode(data, format, width * 10 / barcode.Modules, height);
        }
    }
}
