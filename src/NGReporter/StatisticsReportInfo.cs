using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace NGReporter
{
    public class StatisticsReportInfo
    {
        public string DateOfManu { get; set; }

        public List<string> ExpList { get; set; }

        public string Firmware { get; set; }

        public string FirmwareVersion { get; set; }

        private object _footerBitmap;
        public BitmapSource FooterBitmap
        {
            get { return (BitmapSource)_footerBitmap; }
            set { _footerBitmap = value; }
        }

        public bool IsFullReport { get; set; }

        public bool IsHGDataAvailable { get; set; }

        public string ModelNumber { get; set; }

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

        public double SinglePrintActualHeight { get; set; }

        public object SlowestDecDataforPrint { get; set; }

        public object StatData { get; set; }

        public string TimeStamp { get; set; }

        public string WindowsFileName { get; set; }
    }
}
