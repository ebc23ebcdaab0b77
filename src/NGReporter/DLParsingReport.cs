using System;
using System.Collections.Generic;
using System.Windows.Documents;
using NGSolutionGlobals;

namespace NGReporter
{
    public class DLParsingReport : ReportBase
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

        public void SetParamInfo(Scanner scanner)
        {
            throw new NotImplementedException();
        }

        public void InitDLParsingReport()
        {
            throw new NotImplementedException();
        }

        public void SetDLParsingInfo(DLParsingReportInfo info)
        {
            throw new NotImplementedException();
        }
    }
}
