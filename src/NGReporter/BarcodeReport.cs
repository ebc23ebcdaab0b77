using System;
using System.Collections.Generic;
using System.Windows.Documents;
using NGSolutionGlobals;

namespace NGReporter
{
    public class BarcodeReport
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

        public void SetSummaryInfo(SummaryReportInfo summaryInfo)
        {
            throw new NotImplementedException();
        }

        public bool ADFEraseAllRulesEnabled { get; set; }

        public List<string> AppendLastParamBarcodes { get; set; }

        public int BarcodeHeight { get; set; }

        public int BarcodeType { get; set; }

        public int BarcodesPerPage { get; set; }

        public bool CableConnectionReport { get; set; }

        public int DefaultMilSize { get; set; }

        public GlobalEnumerations.BarcodeProgrammingDefaultTypes DefaultType { get; set; }

        public bool DiagonalLayout { get; set; }

        public bool DisplayEnableDisableParamBarcodes { get; set; }

        public void EnableBarcodeImageGeneration(bool enable)
        {
            throw new NotImplementedException();
        }

        public bool FirstBarcodeEnableReading { get; set; }

        public Dictionary<string, object> GetBarcodeFormats()
        {
            throw new NotImplementedException();
        }

        public List<string> GetBarcodeTypes()
        {
            throw new NotImplementedException();
        }

        public Dictionary<string, string> GetBarcodesPerPageList()
        {
            throw new NotImplementedException();
        }

        public void GetMaxBarcodesPerPage(int paperSizeIndex, int pageOrientation, ref int maxBarcodesPerPage)
        {
            throw new NotImplementedException();
        }

        public bool ImageSettingsReport { get; set; }

        public bool IncludeCaptions { get; set; }

        public void InitBarcodeReport()
        {
            throw new NotImplementedException();
        }

        public bool LastBarcodeDisableReading { get; set; }

        public int Max1DChars { get; set; }

        public int Max1DConcatChars { get; set; }

        public Dictionary<string, int> MaxBarcodeHeights { get; set; }

        public Dictionary<string, int> MaxBarcodeMilSizes { get; set; }

        public int MaxDataMatrixChars { get; set; }

        public int MaxPDFChars { get; set; }

        public bool OnlyChangedParams { get; set; }

        public void SetBarcodeInfo(Scanner scanner, int reportType)
        {
            throw new NotImplementedException();
        }

        public void SetMilSize(int milSizeIndex)
        {
            throw new NotImplementedException();
        }

        public bool StartsWithSetDefaults { get; set; }
    }
}
