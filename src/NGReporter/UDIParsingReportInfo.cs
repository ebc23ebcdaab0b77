using System;
using System.Windows.Media.Imaging;

namespace NGReporter
{
    public class UDIParsingReportInfo
    {
        public string ConfigFileName { get; set; }

        public string FileModifyDate { get; set; }

        public string FilePrintDate { get; set; }

        public string FileVersion { get; set; }

        public string FirmwareVersion { get; set; }

        private object _footerBitmap;
        public BitmapSource FooterBitmap
        {
            get { return (BitmapSource)_footerBitmap; }
            set { _footerBitmap = value; }
        }

        public string Notes { get; set; }

        public string PlugInName { get; set; }

        private object _scannerBitmap;
        public BitmapSource ScannerBitmap
        {
            get { return (BitmapSource)_scannerBitmap; }
            set { _scannerBitmap = value; }
        }

        public string ScannerName { get; set; }

        public string SerialNumber { get; set; }

        public string WindowsFileName { get; set; }

        public string UDIParsingDateFormat { get; set; }

        public bool UDIParsingDateFormatSupported { get; set; }

        public bool UDIParsingGRAIFormatSupported { get; set; }

        public string UDIParsingGraiFormat { get; set; }

        public string UDIParsingRuleName { get; set; }
    }
}
