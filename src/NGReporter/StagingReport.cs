using System;
using System.Collections.Generic;
using System.Windows.Documents;

namespace NGReporter
{
    public class StagingReport : ReportBase
    {
        private protected override void AddBody(ReportContent content)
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

        public void InitStagingReport()
        {
            throw new NotImplementedException();
        }

        public void SetStagingReportInfo(StagingReportInfo stagingReportInfo)
        {
            throw new NotImplementedException();
        }

        public void setResourceInfo(ResourceInfo resourceInfo)
        {
            throw new NotImplementedException();
        }
    }
}
