using System;
using System.Windows.Documents;

namespace NGReporter
{
    public class StagingOnlineScannerListReport
    {
        public int LeftMargin { get; set; }

        public int RightMargin { get; set; }

        public int TopMargin { get; set; }

        public int BottomMargin { get; set; }

        public int PaperSizeIndex { get; set; }

        public ResourceInfo GetResourceInfo()
        {
            throw new NotImplementedException();
        }

        public void PrintReport()
        {
            throw new NotImplementedException();
        }

        public void SaveRTFReport(string fileName)
        {
            throw new NotImplementedException();
        }

        public StagingOnlineScannerListReport(bool isOnlineList)
        {
        }

        public int PageOrientation { get; set; }

        public FixedDocument GenerateFixedDocumentReport()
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

        public void SaveCSVReport(string fileName)
        {
            throw new NotImplementedException();
        }

        public bool CSVTitleRowVisable { get; set; }

        public StagingReportInfo GetStagingReportInfo()
        {
            throw new NotImplementedException();
        }

        public void InitScannerListReport()
        {
            throw new NotImplementedException();
        }

        public bool IsOnlineList { get; set; }

        public void SaveOfflineCSVReport(string fileName)
        {
            throw new NotImplementedException();
        }

        public void SetStagingReportInfo(StagingReportInfo stagingReportInfo)
        {
            throw new NotImplementedException();
        }
    }
}
