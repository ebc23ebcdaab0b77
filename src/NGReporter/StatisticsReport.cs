using System;
using System.Collections.Generic;
using System.Windows.Documents;
using NGStatistics;

namespace NGReporter
{
    public class StatisticsReport : ReportBase
    {
        private protected override void AddBody(ReportContent content)
        {
            throw new NotImplementedException();
        }

        public FixedDocument GenerateStatFixedDocumentReport(StatScanner statScanner)
        {
            throw new NotImplementedException();
        }

        public void InitStatisticsReport()
        {
            throw new NotImplementedException();
        }

        public void SetParamInfo(StatScanner statScanner)
        {
            throw new NotImplementedException();
        }

        public void SetStatisticsInfo(StatisticsReportInfo info)
        {
            throw new NotImplementedException();
        }
    }
}
