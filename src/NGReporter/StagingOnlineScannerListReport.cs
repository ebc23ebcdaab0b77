using System;
using System.Windows.Documents;

namespace NGReporter
{
    public class StagingOnlineScannerListReport : ReportBase
    {
        private protected override void AddBody(ReportContent content)
        {
            throw new NotImplementedException();
        }

        public StagingOnlineScannerListReport(bool isOnlineList)
        {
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
