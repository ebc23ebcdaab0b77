/*
 * Holds what a report prints around its content: two footer lines, a hyperlink, a logo and the
 * title lines that LoadReportResources fills.
 */
using System;
using System.Windows.Media.Imaging;

namespace NGReporter
{
    public class ResourceInfo
    {
        public string FooterTextLine1 { get; set; }

        public string FooterTextLine2 { get; set; }

        public string Hyperlink { get; set; }

        private object _logoBitmap;
        public BitmapSource LogoBitmap
        {
            get { return (BitmapSource)_logoBitmap; }
            set { _logoBitmap = value; }
        }

        public string[] title { get; set; }
    }
}
