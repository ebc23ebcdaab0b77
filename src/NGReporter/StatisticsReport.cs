using System;
using System.Collections.Generic;
using System.Windows.Documents;
using NGStatistics;

namespace NGReporter
{
    public class StatisticsReport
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

        public int PageOrientation { get; set; }

        public Dictionary<string, PaperType> GetPaperSizeList()
        {
            throw new NotImplementedException();
        }

        public void SetResourceInfo(ResourceInfo resourceInfo)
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

        public void SaveXPSReport(string fileName)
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
