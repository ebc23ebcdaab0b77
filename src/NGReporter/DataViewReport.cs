using System;
using System.Collections.Generic;
using System.Windows.Documents;

namespace NGReporter
{
    public class DataViewReport : ReportBase
    {
        private protected override void AddBody(ReportContent content)
        {
            throw new NotImplementedException();
        }

        public new ReportOrientation PageOrientation
        {
            get { return (ReportOrientation)base.PageOrientation; }
            set { base.PageOrientation = (int)value; }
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
