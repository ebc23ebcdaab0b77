using System;
using System.Collections.Generic;
using System.Windows.Documents;
using NGSolutionGlobals;

namespace NGReporter
{
    public class SMSReport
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

        public void SetParamInfo(Scanner scanner)
        {
            throw new NotImplementedException();
        }

        public void InitSMSReport()
        {
            throw new NotImplementedException();
        }

        public void SetSummaryInfo(SMSReportInfo smsReportInfo)
        {
            throw new NotImplementedException();
        }
    }
}
