using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NGSolutionGlobals;
using Xunit;
using ZXing;

namespace NGApplicationManager.Tests
{
    public class ReportTests
    {
        private static ApplicationManager Manager
        {
            get { return TestEnvironment.Manager; }
        }

        private static string NewFile(string name)
        {
            string folder = Path.Combine(TestEnvironment.Root, "Reports");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, Guid.NewGuid().ToString("N") + name);
        }

        /// <summary>
        /// The data of every barcode picture in an RTF file, in order.
        /// </summary>
        private static List<string> Barcodes(string rtf)
        {
            List<string> barcodes = new List<string>();
            BarcodeReader reader = new BarcodeReader();
            reader.Options.TryHarder = true;
            foreach (Match picture in Regex.Matches(rtf, @"\\pngblip[^\n]*\n([0-9a-f\r\n]+)\}"))
            {
                string hex = Regex.Replace(picture.Groups[1].Value, @"\s", "");
                byte[] png = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();
                using (Bitmap bitmap = new Bitmap(new MemoryStream(png)))
                {
                    Result result = reader.Decode(bitmap);
                    barcodes.Add(result == null ? null : result.Text);
                }
            }
            return barcodes;
        }

        [Theory]
        [InlineData(GlobalEnumerations.ReportTypes.SPCIBarcodeReport, "RS-232 (SPCI) host barcode")]
        [InlineData(GlobalEnumerations.ReportTypes.DefaultsBarcodeReport, "Set defaults barcode")]
        [InlineData(GlobalEnumerations.ReportTypes.RebootScannerBarcodeReport, "Reboot scanner barcode")]
        public void SingleBarcodeSheetIsDispatchedRenderedAndSaved(GlobalEnumerations.ReportTypes reportType, string caption)
        {
            NGPrint print = new NGPrint();
            string data = "SHEET-" + (int)reportType;
            string file = NewFile(".rtf");

            Manager.InitializeSingleBarcodeReport(reportType, data, ref print);
            Manager.RefreshSingleBarcodeReport(reportType, data, ref print);
            Manager.SaveSingleBarcodeReport(file);

            Assert.Equal(data, print.PairingBarcode);
            Assert.Equal(new[] { "Letter", "A4" }, print.PageSizeList);
            Assert.Equal("Default", print.MilSizeList[print.MilSizeListIndex]);
            string rtf = File.ReadAllText(file);
            Assert.Contains(caption, rtf);
            Assert.Equal(new[] { data }, Barcodes(rtf));
        }
    }
}
