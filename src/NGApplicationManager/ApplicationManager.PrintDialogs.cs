/*
 * Builds the print dialogs of the single barcode sheets: SPCI, defaults, reboot scanner, SMS
 * loading instructions, sample, mode change and factory mode. Each sheet has an Initialize call
 * and a Refresh call. Initialize readies the report and fills the NGPrint object with the caption
 * setting, the barcode sizes, the paper list, the orientation and the margins from the print
 * preferences. Refresh copies the dialog's choices in NGPrint back onto the report and renders the
 * document into PrintObject.Document. Initialize must run first on the same NGPrint, because
 * Refresh reads the lists, indexes and data it set. The helpers log any exception and return
 * false.
 */
using System;
using System.Collections.Generic;
using NGReporter;
using NGSolutionGlobals;
using NGVendor;

namespace NGApplicationManager
{
    public partial class ApplicationManager
    {
        #region SPCI, Defaults and Reboot Scanner barcodes
        public bool InitializeSPCIBarcodePrintDialog(string barcodeData, ref NGPrint PrintObject)
        {
            // Each of these three sheets passes its own BarcodeTypes value, so the sheet type that
            // is saved follows the dialog that was initialized last.
            return InitializeBarcodeSheet(SPCIBarcodeReportObj, BarcodeTypes.SPCI, GlobalEnumerations.ReportTypes.SPCIBarcodeReport, barcodeData, ref PrintObject);
        }

        public bool RefreshSPCIBarcodePrintDialog(string barcodeData, ref NGPrint PrintObject)
        {
            // The caption text is looked up in the report's resources under this path, which
            // differs for each sheet.
            return RefreshBarcodeSheet(SPCIBarcodeReportObj, BarcodeTypes.SPCI, "single-barcode-report-SPCI/barcode-caption", barcodeData, ref PrintObject);
        }

        public bool InitializeDefaultsBarcodePrintDialog(string barcodeData, ref NGPrint PrintObject)
        {
            return InitializeBarcodeSheet(DefaultsBarcodeReportObj, BarcodeTypes.DEFAULTS, GlobalEnumerations.ReportTypes.DefaultsBarcodeReport, barcodeData, ref PrintObject);
        }

        public bool RefreshDefaultsBarcodePrintDialog(string barcodeData, ref NGPrint PrintObject)
        {
            return RefreshBarcodeSheet(DefaultsBarcodeReportObj, BarcodeTypes.DEFAULTS, "single-barcode-report-defaults/barcode-caption", barcodeData, ref PrintObject);
        }

        public bool InitializeRebootScannerBarcodePrintDialog(string barcodeData, ref NGPrint PrintObject)
        {
            return InitializeBarcodeSheet(RebootScannerBarcodeReportObj, BarcodeTypes.REBOOTSCANNER, GlobalEnumerations.ReportTypes.RebootScannerBarcodeReport, barcodeData, ref PrintObject);
        }

        public bool RefreshRebootScannerBarcodePrintDialog(string barcodeData, ref NGPrint PrintObject)
        {
            return RefreshBarcodeSheet(RebootScannerBarcodeReportObj, BarcodeTypes.REBOOTSCANNER, "single-barcode-report-reboot/barcode-caption", barcodeData, ref PrintObject);
        }
        #endregion

        #region SMS loading instructions, sample and mode change barcodes
        // these sheets have no case in SaveSingleBarcodeReport: NOREAD keeps it from saving the sheet printed before

        public bool InitializeSMSLoadingInstructionsPrintDialog(string barcodeData, ref NGPrint PrintObject)
        {
            // The sheet is readied with NOREAD but rendered with CODE128B by its Refresh call,
            // because the type given to Initialize only marks what gets saved.
            return InitializeBarcodeSheet(SingleBarcodeReportObj, BarcodeTypes.NOREAD, GlobalEnumerations.ReportTypes.SMSLoadingInstructions, barcodeData, ref PrintObject);
        }

        public bool RefreshSMSLoadingInstructionsPrintDialog(ref NGPrint PrintObject)
        {
            // No barcode data is passed here. The sheet renders PrintObject.PairingBarcode, which
            // InitializeSMSLoadingInstructionsPrintDialog set, so that call must come first.
            return RefreshBarcodeSheet(SingleBarcodeReportObj, BarcodeTypes.CODE128B, "sms-loading-instructions/barcode-caption", PrintObject.PairingBarcode, ref PrintObject);
        }

        public bool InitializeSampleBarcodePrintDialog(string barcodeData, ref NGPrint PrintObject)
        {
            return InitializeBarcodeSheet(SingleBarcodeReportObj, BarcodeTypes.NOREAD, GlobalEnumerations.ReportTypes.SampleBarcode, barcodeData, ref PrintObject);
        }

        public bool RefreshSampleBarcodePrintDialog(string barcodeData, ref NGPrint PrintObject)
        {
            return RefreshBarcodeSheet(SingleBarcodeReportObj, BarcodeTypes.CODE128B, "sample-barcode/barcode-caption", barcodeData, ref PrintObject);
        }

        /// <summary>
        /// The sample sheet (InitializeSampleBarcodePrintDialog) as the mode change or the factory mode barcode.
        /// </summary>
        public bool RefreshModeChangeBarcodePrintDialog(bool isModeChange, string barcodeData, ref NGPrint PrintObject)
        {
            try
            {
                // Sample, mode change and factory mode all share SingleBarcodeReportObj, so the
                // resources of the chosen report type are loaded into the resource info the sheet
                // already holds before the caption is looked up.
                ResourceInfo rs = SingleBarcodeReportObj.GetResourceInfo();
                SingleBarcodeReportObj.LoadReportResources(isModeChange ? GlobalEnumerations.ReportTypes.ModeChangeBarcodeReport : GlobalEnumerations.ReportTypes.FactoryMode_MDFreport, ref rs);
            }
            catch (Exception e)
            {
                ReporterUtil.LogError(e.ToString(), e);
                // When the load fails, the method returns here and the sheet is not rendered.
                return false;
            }
            return RefreshBarcodeSheet(SingleBarcodeReportObj, BarcodeTypes.CODE128B, isModeChange ? "mode-change-barcode/barcode-caption" : "factory-mode-barcode/barcode-caption", barcodeData, ref PrintObject);
        }
        #endregion

        #region Single barcode sheet
        /// <summary>
        /// Readies a sheet as the pairing sheet does: its report type's titles, the barcode data, the barcode
        /// and paper sizes, and the page from the print preferences; the sheet becomes the one SaveSingleBarcodeReport saves.
        /// </summary>
        private bool InitializeBarcodeSheet(SingleBarcodeReport report, BarcodeTypes barcodeType, GlobalEnumerations.ReportTypes reportType, string barcodeData, ref NGPrint PrintObject)
        {
            try
            {
                // This is set before anything can fail, so even a sheet whose setup throws becomes
                // the one that is saved.
                SingleBarcodeReportType = barcodeType;
                report.InitSingleBarcodeReport();
                // A fresh ResourceInfo is made for each initialization. The report type's titles
                // are loaded into it, the hyperlink setting is added, and it is handed to the
                // report.
                ResourceInfo rs = new ResourceInfo();
                report.LoadReportResources(reportType, ref rs);
                rs.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink");
                report.SetResourceInfo(rs);

                PrintObject.BarcodeLayoutCaptions = report.IncludeCaptions;
                PrintObject.PairingBarcode = barcodeData;

                // The formats are read by the keys "0", "1" … up to Count-1, in that order, so a
                // position in MilSizeList is the index SetMilSize later receives. A gap in the
                // keys throws KeyNotFoundException, and the method returns false.
                Dictionary<string, object> milsizeList = report.GetBarcodeFormats();
                for (int i = 0; i < milsizeList.Count; i++)
                {
                    PrintObject.MilSizeList.Add(((milSizeInfo)milsizeList[i.ToString()]).desc);
                }
                // The first barcode size is the default choice.
                PrintObject.MilSizeListIndex = 0;

                foreach (KeyValuePair<string, PaperType> item in report.GetPaperSizeList())
                {
                    PrintObject.PageSizeList.Add(item.Value.PaperName);
                }

                int landscape = 0;
                // A preference that is missing or not a number leaves 0, which is portrait. Only
                // the value 1 gives landscape.
                int.TryParse(GetManager().Resources.PreferenceGet("100105"), out landscape);
                PrintObject.Landscape = landscape == 1;

                // Each margin defaults to 100 when its preference is missing or not a number, and
                // NGPrint stores it divided by 100. A preference of 75 gives 0.75, and
                // RefreshBarcodeSheet multiplies it back to 75.
                double left = 100, right = 100, top = 100, bottom = 100;
                double margin;
                if (double.TryParse(GetManager().Resources.PreferenceGet("100103"), out margin)) left = margin;
                PrintObject.LeftMargin = left / 100;
                if (double.TryParse(GetManager().Resources.PreferenceGet("100104"), out margin)) right = margin;
                PrintObject.RightMargin = right / 100;
                if (double.TryParse(GetManager().Resources.PreferenceGet("100101"), out margin)) top = margin;
                PrintObject.TopMargin = top / 100;
                if (double.TryParse(GetManager().Resources.PreferenceGet("100102"), out margin)) bottom = margin;
                PrintObject.BottomMargin = bottom / 100;

                byte page = 0;
                // A page preference that is missing, not a number, or outside 0–255 leaves index
                // 0, the first paper in PageSizeList.
                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out page);
                PrintObject.PageSizeListIndex = page;

                // The vendor's PrintLogo image is placed on the resource info that was built
                // above.
                SetPrintLogo(rs);
            }
            catch (Exception e)
            {
                ReporterUtil.LogError(e.ToString(), e);
                return false;
            }
            return true;
        }

        private static void SetPrintLogo(ResourceInfo rs)
        {
            rs.LogoBitmap = VendorInfo.GetImage("PrintLogo");
        }

        /// <summary>
        /// Lays the sheet out on the chosen page with the barcode data and its caption, then renders it.
        /// </summary>
        private bool RefreshBarcodeSheet(SingleBarcodeReport report, BarcodeTypes barcodeType, string captionPath, string barcodeData, ref NGPrint PrintObject)
        {
            try
            {
                // NGPrint holds margins divided by 100. The cast truncates, so 0.755 becomes 75.
                report.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                report.RightMargin = (int)(PrintObject.RightMargin * 100);
                report.TopMargin = (int)(PrintObject.TopMargin * 100);
                report.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                report.PageOrientation = PrintObject.Landscape ? 1 : 0;
                // The paper index and the barcode size index are positions in the lists that
                // InitializeBarcodeSheet filled.
                report.PaperSizeIndex = PrintObject.PageSizeListIndex;
                report.IncludeCaptions = PrintObject.BarcodeLayoutCaptions;

                report.BarcodeData = barcodeData;
                report.BarcodeTypeSelection = barcodeType;
                // The caption is read from the report's loaded resources under the sheet's own
                // path.
                report.Caption = report.GetReportResource(captionPath);
                report.SetMilSize(PrintObject.MilSizeListIndex);

                RenderBarcodeSheet(report, PrintObject);
            }
            catch (Exception e)
            {
                ReporterUtil.LogError(e.ToString(), e);
                return false;
            }
            return true;
        }

        private static void RenderBarcodeSheet(SingleBarcodeReport report, NGPrint PrintObject)
        {
            // The document is cleared first, so if generating the new one throws,
            // PrintObject.Document stays null instead of showing the previous sheet.
            PrintObject.Document = null;
            PrintObject.Document = report.GenerateFixedDocumentReport();
        }
        #endregion
    }
}
