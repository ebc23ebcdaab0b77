using System;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using NGSolutionGlobals;

namespace NGReporter
{
    public class SingleBarcodeReport
    {
        public int LeftMargin { get; set; }

        public int RightMargin { get; set; }

        public int TopMargin { get; set; }

        public int BottomMargin { get; set; }

        public int PaperSizeIndex { get; set; }

        public void SaveRTFReport(string fileName)
        {
            throw new NotImplementedException();
        }

        public int PageOrientation { get; set; }

        public FixedDocument GenerateFixedDocumentReport()
        {
            throw new NotImplementedException();
        }

        public Dictionary<string, PaperType> GetPaperSizeList()
        {
            throw new NotImplementedException();
        }

        public void SetResourceInfo(ResourceInfo resourceInfo)
        {
            throw new NotImplementedException();
        }

        public void SetSummaryInfo(SummaryReportInfo summaryInfo)
        {
            throw new NotImplementedException();
        }

        public string BarcodeData { get; set; }

        private object _barcodeImage;
        public BitmapSource BarcodeImage
        {
            get { return (BitmapSource)_barcodeImage; }
            set { _barcodeImage = value; }
        }

        public BarcodeTypes BarcodeTypeSelection { get; set; }

        public string BluetoothProfileCaption { get; set; }

        public string Caption { get; set; }

        public Dictionary<string, object> GetBarcodeFormats()
        {
            throw new NotImplementedException();
        }

        public string GetReportResource(string resourcePath)
        {
            throw new NotImplementedException();
        }

        public bool IncludeCaptions { get; set; }

        public void InitSingleBarcodeReport()
        {
            throw new NotImplementedException();
        }

        public FixedDocumentSequence LoadFixedReportReport(GlobalEnumerations.ReportTypes reportType)
        {
            throw new NotImplementedException();
        }

        public void LoadReportResources(GlobalEnumerations.ReportTypes reportType, ref ResourceInfo resourceInfo)
        {
            throw new NotImplementedException();
        }

        public void SaveXPSReport(string fileName)
        {
            throw new NotImplementedException();
        }

        public void SetMilSize(int milSizeIndex)
        {
            throw new NotImplementedException();
        }
    }
}
