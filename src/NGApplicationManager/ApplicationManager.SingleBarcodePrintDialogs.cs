//**********************************************************************
/// FILE		: ApplicationManager.cs
/// PURPOSE		: Contains the application management methods for the 
///             Scanner Configuration Tool.
// **********************************************************************
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Imaging;

using NGApplicationManager;
using NGScannerCommunication;
using NGReporter;
using Microsoft.Win32;
using System.Windows.Forms;

namespace NGApplicationManager
{
	/// <summary>
	/// Scanner Application Manager Class
	/// </summary>
    public partial class ApplicationManager: NGSolutionGlobals.ISFDApplicationManagerHelper, NGSolutionGlobals.IScannerDataProvider
    {
        #region StagingScannerList report
        /// <summary>
        /// Saves a CSV-file of the staging scanner list.
        /// </summary>
        public bool SaveCSVStagingScannerListReport(string fileName)
        {
            // Any exception from writing the staging list CSV is logged with its full text and
            // becomes a false return. Callers check the bool instead of catching; true means the
            // save finished without throwing.
            try
            {
                StagingScannerListReportObj.SaveCSVReport(fileName);
            }
            catch (System.Exception e)
            {
                ReporterUtil.LogError(e.ToString(), e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Saves a CSV-file of the staging Online scanner list.
        /// </summary>
        public bool SaveOnlineCSVStagingScannerListReport(string fileName)
        {
            // Same contract as the staging list save above, but for the online scanner list report
            // object. A failed write is logged and yields false, and no exception reaches the
            // caller.
            try
            {
                StagingOnlineScannerListReportObj.SaveCSVReport(fileName);
            }
            catch (System.Exception e)
            {
                ReporterUtil.LogError(e.ToString(), e);
                return false;
            }
            return true;
        }
        #endregion

		/// <summary>
		/// Common interface to Initialize Single Barcode Report
		/// </summary>
        public bool InitializeSingleBarcodeReport(NGSolutionGlobals.GlobalEnumerations.ReportTypes reportType, object reportData, ref NGSolutionGlobals.NGPrint PrintObject)
        {
            // Routes each report type to its own initializer. reportData is cast to string for
            // every type except the flash drive checklist. A non-string object therefore throws
            // InvalidCastException here, outside any try block.
            switch (reportType)
            {
                case NGSolutionGlobals.GlobalEnumerations.ReportTypes.USBCOMMBarcodeReport:
                    InitializeUSBCommBarcodePrintDialog((string)reportData, ref PrintObject);
                    break;
                case NGSolutionGlobals.GlobalEnumerations.ReportTypes.SPCIBarcodeReport:
                    InitializeSPCIBarcodePrintDialog((string)reportData, ref PrintObject);
                    break;
                case NGSolutionGlobals.GlobalEnumerations.ReportTypes.PairingBarcodeReport:
                    InitializePairingBarcodePrintDialog((string)reportData, ref PrintObject);
                    break;
                case NGSolutionGlobals.GlobalEnumerations.ReportTypes.CradlePairingBarcodeReport:
                    InitializeCradlePairingBarcodePrintDialog((string)reportData, ref PrintObject);
                    break;
                case NGSolutionGlobals.GlobalEnumerations.ReportTypes.SerialProfileMaster:
                    InitializeSerialProfileMasterPrintDialog((string)reportData, ref PrintObject);
                    break;
                case NGSolutionGlobals.GlobalEnumerations.ReportTypes.SerialProfileSlave:
                    InitializeSerialProfileSlavePrintDialog((string)reportData, ref PrintObject);
                    break;
                case NGSolutionGlobals.GlobalEnumerations.ReportTypes.HIDProfileSlave:
                    InitializeHIDProfileSlavePrintDialog((string)reportData, ref PrintObject);
                    break;
                case NGSolutionGlobals.GlobalEnumerations.ReportTypes.TriggerBarcodeReport:
                    // Both trigger report types share one initializer. The flag is true for
                    // TriggerBarcodeReport and false for TriggerBarcodeReport_MDF, and it is
                    // passed on unchanged.
                    InitializeTriggerBarcodePrintDialog((string)reportData, ref PrintObject,true);
                    break;
                case NGSolutionGlobals.GlobalEnumerations.ReportTypes.TriggerBarcodeReport_MDF: 
                    InitializeTriggerBarcodePrintDialog((string)reportData, ref PrintObject,false);
                    break;
                case NGSolutionGlobals.GlobalEnumerations.ReportTypes.DefaultsBarcodeReport:
                    InitializeDefaultsBarcodePrintDialog((string)reportData, ref PrintObject);
                    break;
                case NGSolutionGlobals.GlobalEnumerations.ReportTypes.RebootScannerBarcodeReport:
                    InitializeRebootScannerBarcodePrintDialog((string)reportData, ref PrintObject);
                    break;
                case NGSolutionGlobals.GlobalEnumerations.ReportTypes.SMSLoadingInstructions:
                    InitializeSMSLoadingInstructionsPrintDialog((string)reportData, ref PrintObject);
                    break;
                case NGSolutionGlobals.GlobalEnumerations.ReportTypes.BiopticFlshDriveCheckList:
                    // The checklist takes no barcode data, so reportData is ignored for this type.
                    InitializeBiopticFlashDriveChecklistPrintDialog(ref PrintObject);
                    break;                
                // Three report types fall through to the same sample barcode initializer. The
                // refresh switch below handles mode change and factory mode apart from the sample
                // barcode.
                case NGSolutionGlobals.GlobalEnumerations.ReportTypes.SampleBarcode:
                case NGSolutionGlobals.GlobalEnumerations.ReportTypes.ModeChangeBarcodeReport:
                case NGSolutionGlobals.GlobalEnumerations.ReportTypes.FactoryMode_MDFreport:
                    InitializeSampleBarcodePrintDialog((string)reportData, ref PrintObject);
                    break;
            }
            // The initializers' bool results are not passed on, and an unmatched report type does
            // nothing. Whenever nothing throws, this method returns true.
            return true;
        }

		/// <summary>
		/// Common interface to Refresh Single Barcode Report
		/// </summary>
        public bool RefreshSingleBarcodeReport(NGSolutionGlobals.GlobalEnumerations.ReportTypes reportType, object reportData, ref NGSolutionGlobals.NGPrint PrintObject)
        {
            // Mirrors the initialize switch and redraws the page after print settings change. The
            // same string cast applies to every type that takes reportData.
            switch (reportType)
            {
                case NGSolutionGlobals.GlobalEnumerations.ReportTypes.USBCOMMBarcodeReport:
                    RefreshUSBCommBarcodePrintDialog((string)reportData, ref PrintObject);
                    break;
                case NGSolutionGlobals.GlobalEnumerations.ReportTypes.SPCIBarcodeReport:
                    RefreshSPCIBarcodePrintDialog((string)reportData, ref PrintObject);
                    break;
                case NGSolutionGlobals.GlobalEnumerations.ReportTypes.PairingBarcodeReport:
                    RefreshPairingBarcodePrintDialog((string)reportData, ref PrintObject);
                    break;
                case NGSolutionGlobals.GlobalEnumerations.ReportTypes.CradlePairingBarcodeReport:
                    RefreshCradlePairingBarcodePrintDialog((string)reportData, ref PrintObject);
                    break;
                case NGSolutionGlobals.GlobalEnumerations.ReportTypes.SerialProfileMaster:
                    RefreshSerialProfileMasterPrintDialog((string)reportData, ref PrintObject);
                    break;
                case NGSolutionGlobals.GlobalEnumerations.ReportTypes.SerialProfileSlave:
                    RefreshSerialProfileSlavePrintDialog((string)reportData, ref PrintObject);
                    break;
                case NGSolutionGlobals.GlobalEnumerations.ReportTypes.HIDProfileSlave:
                    RefreshHIDProfileSlavePrintDialog((string)reportData, ref PrintObject);
                    break;               
                case NGSolutionGlobals.GlobalEnumerations.ReportTypes.DefaultsBarcodeReport:
                    RefreshDefaultsBarcodePrintDialog((string)reportData, ref PrintObject);
                    break;
                case NGSolutionGlobals.GlobalEnumerations.ReportTypes.RebootScannerBarcodeReport:
                    RefreshRebootScannerBarcodePrintDialog((string)reportData, ref PrintObject);
                    break;
                case NGSolutionGlobals.GlobalEnumerations.ReportTypes.SampleBarcode:
                    RefreshSampleBarcodePrintDialog((string)reportData, ref PrintObject);
                    break;
                case NGSolutionGlobals.GlobalEnumerations.ReportTypes.ModeChangeBarcodeReport:
                    // Mode change and factory mode share one refresh method, told apart by the
                    // first argument: true for ModeChangeBarcodeReport and false for
                    // FactoryMode_MDFreport.
                    RefreshModeChangeBarcodePrintDialog(true, (string)reportData, ref PrintObject);
                    break;
                case NGSolutionGlobals.GlobalEnumerations.ReportTypes.FactoryMode_MDFreport:
                    RefreshModeChangeBarcodePrintDialog(false, (string)reportData, ref PrintObject);
                    break;
                case NGSolutionGlobals.GlobalEnumerations.ReportTypes.SMSLoadingInstructions:
                    // Initialization passes reportData to the SMS instructions initializer, but
                    // refresh passes only the print object.
                    RefreshSMSLoadingInstructionsPrintDialog(ref PrintObject);
                    break;
                case NGSolutionGlobals.GlobalEnumerations.ReportTypes.BiopticFlshDriveCheckList:
                    RefreshBiopticFlashDriveChecklistPrintDialog(ref PrintObject);
                    break;

                case NGSolutionGlobals.GlobalEnumerations.ReportTypes.TriggerBarcodeReport:
                    // Same flag mapping as during initialization: true for the standard trigger
                    // report, false for the MDF variant. RefreshTriggerBarcodePrintDialog uses the
                    // flag to choose the caption resource.
                    RefreshTriggerBarcodePrintDialog((string)reportData, ref PrintObject, true);
                    break;
                case NGSolutionGlobals.GlobalEnumerations.ReportTypes.TriggerBarcodeReport_MDF:
                    RefreshTriggerBarcodePrintDialog((string)reportData, ref PrintObject, false);
                    break;
                
            }
            // As with initialization, the callee's result is dropped, and true is returned for any
            // type that does not throw.
            return true;
        }

        #region Generate Barcode Image
        /// <summary>
        /// Update the barcode image to print.
        /// </summary>
        public bool RefreshSingleBarcodePrintDialog(NGSolutionGlobals.Scanner ScannerObj,
                                                    string barcodeData, string caption, ref NGSolutionGlobals.NGPrint PrintObject)
        {
            // Rebuilds the printable document from the indexes, margins and caption flag held in
            // PrintObject. InitializeSingleBarcodePrintDialog fills those fields, along with the
            // lists the indexes point into.
            try
            {
                // The report header comes from the scanner's family and plugin. A null ScannerObj
                // or Plugin throws here, and the catch below turns that into a false return.
                NGReporter.SummaryReportInfo ss = new NGReporter.SummaryReportInfo();

                ss.ScannerName = ScannerObj.Family;
                ss.SerialNumber = ScannerObj.Plugin.FullName;
                ss.ConfigFileName = ScannerObj.Plugin.PluginName;  
                ss.FileVersion = ScannerObj.Plugin.Revision;
                // The print date is the local time of this refresh, formatted by the current
                // culture. The modify date is a fixed dash.
                ss.FilePrintDate =DateTime.Now.ToString();
                ss.FileModifyDate = "-";
                ss.ScannerBitmap = ScannerObj.Plugin.Picture;

                // PrintObject holds margins as decimal values, while the report object takes
                // integer hundredths. 0.75 becomes 75 and 1.0 becomes 100. The cast truncates, so
                // 0.759 gives 75.9 and then 75.
                SingleBarcodeReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                SingleBarcodeReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                SingleBarcodeReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                SingleBarcodeReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                // Orientation is encoded as 1 for landscape and 0 for portrait.
                SingleBarcodeReportObj.PageOrientation = (PrintObject.Landscape ? 1 : 0);
                SingleBarcodeReportObj.SetSummaryInfo(ss);

                // Paper size and mil size are list indexes chosen in the dialog. They follow the
                // order in which the initializer filled PageSizeList and MilSizeList.
                SingleBarcodeReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;
            
                SingleBarcodeReportObj.IncludeCaptions = PrintObject.BarcodeLayoutCaptions;
                SingleBarcodeReportObj.SetMilSize(PrintObject.MilSizeListIndex);
                SingleBarcodeReportObj.BarcodeData = barcodeData;
                SingleBarcodeReportObj.Caption = caption;

                // The old document is cleared before the new one is generated. If generation
                // throws, PrintObject is left with no document rather than the previous one.
                PrintObject.Document = null;
                PrintObject.Document = SingleBarcodeReportObj.GenerateFixedDocumentReport();
            }
            catch (System.Exception e)
            {
                ReporterUtil.LogError(e.ToString(), e);
                return false;
            }
            return true;
        }
       
        /// <summary>
        /// Initialize barcode page dialog box.
        /// </summary>
        public bool InitializeSingleBarcodePrintDialog(NGSolutionGlobals.Scanner ScannerObj,
                                        string barcodeData, string caption, ref NGSolutionGlobals.NGPrint PrintObject)
        {
            // Prepares the dialog state and the report's text resources before any refresh, then
            // reads page settings from stored preferences.
            try
            {
                NGReporter.ResourceInfo rs = new NGReporter.ResourceInfo();

                // Get Page Layout Info
                PrintObject.BarcodeLayoutCaptions = SingleBarcodeReportObj.IncludeCaptions;
                // IncludeCaptions is copied to PrintObject on the line above, before the report is
                // initialised, so the dialog starts from the value held before this call.
                // InitializeBarcodeImagePrintDialog does these two steps in the opposite order.
                SingleBarcodeReportObj.InitSingleBarcodeReport();
                // Resources are loaded with the USB COM report type as a base. The ten title slots
                // below are then replaced with the single barcode report's own settings.
                SingleBarcodeReportObj.LoadReportResources(NGSolutionGlobals.GlobalEnumerations.ReportTypes.USBCOMMBarcodeReport, ref rs);

                // Titles fill indexes 1 through 10. Index 0 stays as LoadReportResources left it.
                rs.title[1] = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/single-barcode-report/title1");
                rs.title[2] = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/single-barcode-report/title2");
                rs.title[3] = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/single-barcode-report/title3");
                rs.title[4] = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/single-barcode-report/title4");
                rs.title[5] = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/single-barcode-report/title5");
                rs.title[6] = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/single-barcode-report/title6");
                rs.title[7] = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/single-barcode-report/title7");
                rs.title[8] = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/single-barcode-report/title8");
                rs.title[9] = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/single-barcode-report/title9");
                rs.title[10] = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/single-barcode-report/title10");
                rs.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink");               
                // The logo comes from vendor info and the hyperlink from app settings. Both are
                // set before SetResourceInfo hands the record to the report.
                rs.LogoBitmap = NGVendor.VendorInfo.GetImage("PrintLogo");

                SingleBarcodeReportObj.SetResourceInfo(rs);

                // Load Barcode Sizes
                Dictionary<string, Object> milsizeList = SingleBarcodeReportObj.GetBarcodeFormats();
                // The formats dictionary is looked up by the strings "0", "1", "2" and so on, up
                // to Count minus one. A gap in those keys raises KeyNotFoundException, which is
                // logged and returns false. Each description is appended to MilSizeList in that
                // order.
                for (int i = 0; i < milsizeList.Count; i++)
                {
                    PrintObject.MilSizeList.Add(((NGReporter.milSizeInfo)milsizeList[i.ToString()]).desc);
                }
                // The first mil size is selected by default.
                PrintObject.MilSizeListIndex = 0;

                // Load Paper Sizes
                foreach (KeyValuePair<string, NGReporter.PaperType> item in SingleBarcodeReportObj.GetPaperSizeList())
                {
                    // Paper names are appended in the dictionary's enumeration order.
                    // PageSizeListIndex, set below, indexes into this same list.
                    PrintObject.PageSizeList.Add(item.Value.PaperName);
                }

                // Set Paper Size & Margins 
                int landscape = 0;
                // Preference 100105 holds the orientation, and only a value that parses to 1
                // selects landscape. An absent, non-numeric or other value leaves landscape at 0
                // through TryParse, which gives portrait.
                int.TryParse(GetManager().Resources.PreferenceGet("100105"), out landscape);
                if (landscape == 1)
                {
                    PrintObject.Landscape = true;
                }
                else
                {
                    PrintObject.Landscape = false;
                }

                // Margin preferences are stored in hundredths. Each defaults to 100 when its
                // preference does not parse, and is divided by 100 for PrintObject. A stored "50"
                // becomes 0.5, and an unparsable value becomes 1.0. The refresh methods multiply
                // by 100 again.
                double left = 100;
                double right = 100;
                double top = 100;
                double bottom = 100;
                double margin;

                // Preferences 100103, 100104, 100101 and 100102 supply the left, right, top and
                // bottom margins, in that order.
                if (double.TryParse(GetManager().Resources.PreferenceGet("100103"), out margin)) left = margin;
                PrintObject.LeftMargin = left/100;

                if (double.TryParse(GetManager().Resources.PreferenceGet("100104"), out margin)) right = margin;
                PrintObject.RightMargin = right/100;

                if (double.TryParse(GetManager().Resources.PreferenceGet("100101"), out margin)) top = margin;
                PrintObject.TopMargin = top/100;

                if (double.TryParse(GetManager().Resources.PreferenceGet("100102"), out margin)) bottom = margin;
                PrintObject.BottomMargin = bottom/100;
                    
                byte page = 0;
                // Preference 100100 is the paper size index. byte.TryParse yields 0 for anything
                // other than a whole number from 0 to 255, so the first paper size is the
                // fallback.
                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out page);
                PrintObject.PageSizeListIndex = page;
            }
            catch (System.Exception e)
            {
                ReporterUtil.LogError(e.ToString(), e);
                return false;
            }
            return true;
        }
        #endregion

        #region UsbCommBarcodePrintDialog
        /// <summary>
        /// Regenerates the document for a barcode supplied as a bitmap instead of encoded data.
        /// Neither a mil size nor summary info is applied. With the type set to Image, the report
        /// uses barcodeImageData as the barcode.
        /// </summary>
        public bool RefreshBarcodeImagePrintDialog(ref NGSolutionGlobals.NGPrint PrintObject, System.Windows.Media.Imaging.BitmapSource barcodeImageData)
        {
            try
            {
                // Same hundredths conversion as the other refresh methods: 0.75 in PrintObject
                // becomes 75.
                SingleBarcodeReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                SingleBarcodeReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                SingleBarcodeReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                SingleBarcodeReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                SingleBarcodeReportObj.PageOrientation = (PrintObject.Landscape ? 1 : 0);
                SingleBarcodeReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;
                SingleBarcodeReportObj.IncludeCaptions = PrintObject.BarcodeLayoutCaptions;
                SingleBarcodeReportObj.BarcodeTypeSelection = NGReporter.BarcodeTypes.Image;
                SingleBarcodeReportObj.BarcodeImage = barcodeImageData;

                // Clearing first means a failed generation leaves PrintObject with no document.
                PrintObject.Document = null;
                PrintObject.Document = SingleBarcodeReportObj.GenerateFixedDocumentReport();

            }
            catch (System.Exception e)
            {
                ReporterUtil.LogError(e.ToString(), e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets up the dialog for printing a bitmap barcode: paper sizes, orientation, margins,
        /// logo and caption. No mil size list is built here.
        /// </summary>
        public bool InitializeBarcodeImagePrintDialog(ref NGSolutionGlobals.NGPrint PrintObject, System.Windows.Media.Imaging.BitmapSource barcodeImageData)
        {
            try
            {
                // The report is initialised before IncludeCaptions is copied to PrintObject, so
                // the dialog reflects the value after initialisation.
                SingleBarcodeReportObj.InitSingleBarcodeReport();

                NGReporter.ResourceInfo rs = new NGReporter.ResourceInfo();

                PrintObject.BarcodeLayoutCaptions = SingleBarcodeReportObj.IncludeCaptions;

                // Load Paper Sizes
                foreach (KeyValuePair<string, NGReporter.PaperType> item in SingleBarcodeReportObj.GetPaperSizeList())
                {
                    PrintObject.PageSizeList.Add(item.Value.PaperName);
                }

                // Set Paper Size & Margins 
                int landscape = 0;
                // Orientation, margin and paper index preferences are read as in
                // InitializeSingleBarcodePrintDialog. 1 means landscape, margins default to 100
                // hundredths, and the paper index falls back to 0.
                int.TryParse(GetManager().Resources.PreferenceGet("100105"), out landscape);
                if (landscape == 1)
                {
                    PrintObject.Landscape = true;
                }
                else
                {
                    PrintObject.Landscape = false;
                }

                double left = 100;
                double right = 100;
                double top = 100;
                double bottom = 100;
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
                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out page);
                PrintObject.PageSizeListIndex = page;

                // Only the logo is assigned on this resource record; no titles or hyperlink are
                // set here.
                rs.LogoBitmap = NGVendor.VendorInfo.GetImage("PrintLogo");
                SingleBarcodeReportObj.SetResourceInfo(rs);

                // The caption comes from app settings and is stored on the report now.
                // RefreshBarcodeImagePrintDialog does not set a caption itself.
                String barcodeCaption = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/single-barcode-report/barcode-caption");
                SingleBarcodeReportObj.Caption = barcodeCaption;
            }
            catch (System.Exception e)
            {
                ReporterUtil.LogError(e.ToString(), e);
                return false;
            }
            return true;
        }
        #endregion
     
        #region PairingHostBarcodePrintDialog
        /// <summary>
        /// Regenerates the host pairing barcode page. The caption is read from the report's own
        /// resources under the host path on each call, and the barcode type is fixed to
        /// USBCradlePairing.
        /// </summary>
        public bool RefreshPairingBarcodePrintDialog(string barcodeData, ref NGSolutionGlobals.NGPrint PrintObject)
        {
            try
            {
                PairingHostBarcodeReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                PairingHostBarcodeReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                PairingHostBarcodeReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                PairingHostBarcodeReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                PairingHostBarcodeReportObj.PageOrientation = (PrintObject.Landscape ? 1 : 0);
                PairingHostBarcodeReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;

                PairingHostBarcodeReportObj.IncludeCaptions = PrintObject.BarcodeLayoutCaptions;
                string barcodePrefix = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/pairing-barcode-report-host/pairing-barcode-prefix");
                string barcodeCaption = PairingHostBarcodeReportObj.GetReportResource("pairing-barcode-report-host/pairing-barcode-caption");
                // barcodeData comes from the caller. The initializer exposes the configured host
                // pairing data through PrintObject.PairingBarcode.
                PairingHostBarcodeReportObj.BarcodeData = barcodeData;
                PairingHostBarcodeReportObj.BarcodeTypeSelection = NGReporter.BarcodeTypes.USBCradlePairing;
                PairingHostBarcodeReportObj.Caption = barcodeCaption;
                // Mil size is applied from the selected index into the list the initializer built.
                PairingHostBarcodeReportObj.SetMilSize(PrintObject.MilSizeListIndex);

                // Clearing first means a failed generation leaves PrintObject with no document.
                PrintObject.Document = null;
                PrintObject.Document = PairingHostBarcodeReportObj.GenerateFixedDocumentReport();
            }
            catch (System.Exception e)
            {
                ReporterUtil.LogError(e.ToString(), e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Prepares the host pairing dialog. It records the barcode type and loads the pairing
        /// report resources, then fills sizes, orientation and margins from preferences.
        /// </summary>
        public bool InitializePairingBarcodePrintDialog(string barcodeData, ref NGSolutionGlobals.NGPrint PrintObject)
        {
            try
            {
                // SingleBarcodeReportType is instance state shared by the pairing initializers. It
                // is set to USBCradlePairing here and to USBBootModePairing by the cradle version.
                SingleBarcodeReportType = NGReporter.BarcodeTypes.USBCradlePairing;
                PairingHostBarcodeReportObj.InitSingleBarcodeReport();
                NGReporter.ResourceInfo rs = new NGReporter.ResourceInfo();
                // Resources are loaded for the PairingBarcodeReport type. Hyperlink and logo are
                // then added before the record is handed to the report.
                PairingHostBarcodeReportObj.LoadReportResources(NGSolutionGlobals.GlobalEnumerations.ReportTypes.PairingBarcodeReport, ref rs);
                rs.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink");
                rs.LogoBitmap = NGVendor.VendorInfo.GetImage("PrintLogo");
                
                PairingHostBarcodeReportObj.SetResourceInfo(rs);

                PrintObject.BarcodeLayoutCaptions = PairingHostBarcodeReportObj.IncludeCaptions;

                // Load Barcode Sizes
                barcodeData = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/pairing-barcode-report-host/pairing-barcode-data");
                // The barcodeData argument is replaced by the configured host pairing data before
                // use, and that configured value is what PrintObject.PairingBarcode receives.
                PrintObject.PairingBarcode = barcodeData;
                Dictionary<string, Object> milsizeList = PairingHostBarcodeReportObj.GetBarcodeFormats();
                // Same lookup by the keys "0", "1" and so on as in the single barcode initializer.
                // A gap in the keys ends in a logged false return.
                for (int i = 0; i < milsizeList.Count; i++)
                {
                    PrintObject.MilSizeList.Add(((NGReporter.milSizeInfo)milsizeList[i.ToString()]).desc);
                }
                PrintObject.MilSizeListIndex = 0;

                // Load Paper Sizes
                foreach (KeyValuePair<string, NGReporter.PaperType> item in PairingHostBarcodeReportObj.GetPaperSizeList())
                {
                    PrintObject.PageSizeList.Add(item.Value.PaperName);
                }

                // Set Paper Size & Margins 
                int landscape = 0;
                // Only a parsed 1 gives landscape. The margins below use the same hundredths
                // default of 100, so an unparsable margin becomes 1.0.
                int.TryParse(GetManager().Resources.PreferenceGet("100105"), out landscape);
                if (landscape == 1)
                {
                    PrintObject.Landscape = true;
                }
                else
                {
                    PrintObject.Landscape = false;
                }

                double left = 100;
                double right = 100;
                double top = 100;
                double bottom = 100;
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
                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out page);
                // Paper index comes from preference 100100, and is 0 when absent or outside the
                // byte range.
                PrintObject.PageSizeListIndex = page;

            }
            catch (System.Exception e)
            {
                // A failure part way through is logged and returns false. Entries already appended
                // to PrintObject's lists stay there.
                ReporterUtil.LogError(e.ToString(), e);
                return false;
            }
            return true;
        }
        #endregion
        #region CradlePairingBarcodePrintDialog
        /// <summary>
        /// Cradle counterpart of the host pairing refresh. The caption is read from the cradle
        /// resource path, and the barcode type is USBBootModePairing.
        /// </summary>
        public bool RefreshCradlePairingBarcodePrintDialog(string barcodeData, ref NGSolutionGlobals.NGPrint PrintObject)
        {
            try
            {
                PairingCradleBarcodeReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                PairingCradleBarcodeReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                PairingCradleBarcodeReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                PairingCradleBarcodeReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                PairingCradleBarcodeReportObj.PageOrientation = (PrintObject.Landscape ? 1 : 0);
                PairingCradleBarcodeReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;

                PairingCradleBarcodeReportObj.IncludeCaptions = PrintObject.BarcodeLayoutCaptions;
                string barcodePrefix = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/pairing-barcode-report-cradle/pairing-barcode-prefix");
                string barcodeCaption = PairingCradleBarcodeReportObj.GetReportResource("pairing-barcode-report-cradle/pairing-barcode-caption");
                PairingCradleBarcodeReportObj.BarcodeData = barcodeData;
                PairingCradleBarcodeReportObj.BarcodeTypeSelection = NGReporter.BarcodeTypes.USBBootModePairing;
                PairingCradleBarcodeReportObj.Caption = barcodeCaption;
                PairingCradleBarcodeReportObj.SetMilSize(PrintObject.MilSizeListIndex);

                // Clearing first means a failed generation leaves PrintObject with no document.
                PrintObject.Document = null;
                PrintObject.Document = PairingCradleBarcodeReportObj.GenerateFixedDocumentReport();
            }
            catch (System.Exception e)
            {
                ReporterUtil.LogError(e.ToString(), e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Regenerates a trigger barcode page. IsADFTrigger picks which caption resource is read:
        /// true uses the standard trigger path, false the MDF path.
        /// </summary>
        public bool RefreshTriggerBarcodePrintDialog(string barcodeData, ref NGSolutionGlobals.NGPrint PrintObject, bool IsADFTrigger)
        {
            try
            {
                TriggerBarcodeReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                TriggerBarcodeReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                TriggerBarcodeReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                TriggerBarcodeReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                TriggerBarcodeReportObj.PageOrientation = (PrintObject.Landscape ? 1 : 0);
                TriggerBarcodeReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;

                TriggerBarcodeReportObj.IncludeCaptions = PrintObject.BarcodeLayoutCaptions;
                string barcodeCaption = "";
                if (IsADFTrigger)
                {
                    barcodeCaption = TriggerBarcodeReportObj.GetReportResource("single-barcode-report-trigger-barcode/trigger-barcode-caption");
                }
                else
                {
                    barcodeCaption = TriggerBarcodeReportObj.GetReportResource("single-barcode-report-trigger-barcode-MDF/trigger-barcode-caption");
                }
                
                TriggerBarcodeReportObj.BarcodeData = barcodeData;
                // The barcode type is Trigger for both variants, so only the caption differs
                // between them.
                TriggerBarcodeReportObj.BarcodeTypeSelection = NGReporter.BarcodeTypes.Trigger;
                TriggerBarcodeReportObj.Caption = barcodeCaption;
                TriggerBarcodeReportObj.SetMilSize(PrintObject.MilSizeListIndex);

                PrintObject.Document = null;
                // The document is generated after margins, data, type, caption and mil size are
                // all set on the report.
                PrintObject.Document = TriggerBarcodeReportObj.GenerateFixedDocumentReport();
            }
            catch (System.Exception e)
            {
                ReporterUtil.LogError(e.ToString(), e);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Cradle pairing setup, in the same order as the host version but with the cradle report
        /// type, the cradle data path and the USBBootModePairing type.
        /// </summary>
        public bool InitializeCradlePairingBarcodePrintDialog(string barcodeData, ref NGSolutionGlobals.NGPrint PrintObject)
        {
            try
            {
                // Overwrites the shared SingleBarcodeReportType, replacing any value left by an
                // earlier pairing initializer.
                SingleBarcodeReportType = NGReporter.BarcodeTypes.USBBootModePairing;
                PairingCradleBarcodeReportObj.InitSingleBarcodeReport();
                NGReporter.ResourceInfo rs = new NGReporter.ResourceInfo();
                // Resources are loaded for CradlePairingBarcodeReport, then hyperlink and logo are
                // added before SetResourceInfo.
                PairingCradleBarcodeReportObj.LoadReportResources(NGSolutionGlobals.GlobalEnumerations.ReportTypes.CradlePairingBarcodeReport, ref rs);

                rs.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink");
                rs.LogoBitmap = NGVendor.VendorInfo.GetImage("PrintLogo");

                PairingCradleBarcodeReportObj.SetResourceInfo(rs);

                PrintObject.BarcodeLayoutCaptions = PairingCradleBarcodeReportObj.IncludeCaptions;

                // Load Barcode Sizes
                barcodeData = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/pairing-barcode-report-cradle/pairing-barcode-data");
                // The caller's barcodeData is replaced by the configured cradle pairing data,
                // which is what PrintObject.PairingBarcode receives.
                PrintObject.PairingBarcode = barcodeData;

                // Mil size descriptions are looked up by the keys "0" to Count minus one and
                // appended in that order. A gap in the keys throws and is logged.
                Dictionary<string, Object> milsizeList = PairingCradleBarcodeReportObj.GetBarcodeFormats();
                for (int i = 0; i < milsizeList.Count; i++)
                {
                    PrintObject.MilSizeList.Add(((NGReporter.milSizeInfo)milsizeList[i.ToString()]).desc);
                }
                // The first mil size is selected by default.
                PrintObject.MilSizeListIndex = 0;

                // Load Paper Sizes
                foreach (KeyValuePair<string, NGReporter.PaperType> item in PairingCradleBarcodeReportObj.GetPaperSizeList())
                {
                    PrintObject.PageSizeList.Add(item.Value.PaperName);
                }

                // Set Paper Size & Margins 
                int landscape = 0;
                // Preference 100105 decides orientation: only a parsed 1 gives landscape, and
                // anything else gives portrait.
                int.TryParse(GetManager().Resources.PreferenceGet("100105"), out landscape);
                if (landscape == 1)
                {
                    PrintObject.Landscape = true;
                }
                else
                {
                    PrintObject.Landscape = false;
                }

                double left = 100;
                double right = 100;
                double top = 100;
                double bottom = 100;
                double margin;

                // Each margin preference is in hundredths, defaults to 100 and is divided by 100.
                // A stored "25" becomes 0.25.
                if (double.TryParse(GetManager().Resources.PreferenceGet("100103"), out margin)) left = margin;
                PrintObject.LeftMargin = left / 100;

                if (double.TryParse(GetManager().Resources.PreferenceGet("100104"), out margin)) right = margin;
                PrintObject.RightMargin = right / 100;

                if (double.TryParse(GetManager().Resources.PreferenceGet("100101"), out margin)) top = margin;
                PrintObject.TopMargin = top / 100;

                if (double.TryParse(GetManager().Resources.PreferenceGet("100102"), out margin)) bottom = margin;
                PrintObject.BottomMargin = bottom / 100;
                
                byte page = 0;
                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out page);
                // The paper index falls back to 0 when preference 100100 is absent or not a byte
                // value.
                PrintObject.PageSizeListIndex = page;

            }
            catch (System.Exception e)
            {
                // Any failure during setup is logged and returns false. By then PrintObject may
                // already hold some appended list entries.
                ReporterUtil.LogError(e.ToString(), e);
                return false;
            }
            return true;
        }
        #endregion
    }
}
