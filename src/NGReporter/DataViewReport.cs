using System;
using System.Collections.Generic;
using System.Windows.Documents;

namespace NGReporter
{
    public class DataViewReport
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

        public ReportOrientation PageOrientation { get; set; }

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

        public void SaveCSVReport(string fileName)
        {
            throw new NotImplementedException();
        }

        public bool CSVTitleRowVisable { get; set; }

        public bool DisplaySpecialChars { get; set; }

        public DataViewReportInfo GetDataReportViewInfo()
        {
            throw new NotImplementedException();
        }

        public void InitDataViewReport()
        {
            throw new NotImplementedException();
        }

        public void SetDataViewReportInfo(DataViewReportInfo dataViewReportInfo)
        {
            throw new NotImplementedException();
        }
    }
}
