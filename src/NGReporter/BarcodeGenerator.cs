using System.Collections.Generic;
using ZXing;
using ZXing.Common;

namespace NGReporter
{
    /// <summary>
    /// Encodes barcode data into the modules a report prints; the encoding itself is ZXing.Net's.
    /// </summary>
    public class BarcodeGenerator
    {
        private static readonly double[] milSizes = { 0, 5, 7.5, 10, 13, 15, 20 };

        /// <summary>
        /// The barcode sizes offered, keyed "0".."n" as the print dialogs read them; the first is the default size.
        /// </summary>
        internal static Dictionary<string, object> GetMilSizes()
        {
            Dictionary<string, object> sizes = new Dictionary<string, object>();
            for (int i = 0; i < milSizes.Length; i++)
            {
                sizes.Add(i.ToString(), new milSizeInfo { mil = milSizes[i], desc = milSizes[i] == 0 ? "Default" : milSizes[i] + " mil" });
            }
            return sizes;
        }

        internal static double MilSize(int index)
        {
            return index > 0 && index < milSizes.Length ? milSizes[index] : 0;
        }

        /// <summary>
        /// Encodes data with a quiet zone; mil is the narrowest bar, height (hundredths of an inch) that of a 1D barcode.
        /// </summary>
        internal static PrintedBarcode Encode(string data, BarcodeFormat format, double mil, double height)
        {
            Dictionary<EncodeHintType, object> hints = new Dictionary<EncodeHintType, object>();
            hints.Add(EncodeHintType.MARGIN, format == BarcodeFormat.CODE_128 ? 10 : 2);
            BitMatrix matrix = new MultiFormatWriter().encode(data, format, 0, 0, hints);
            return new PrintedBarcode(data, matrix, mil, height);
        }
    }
}
