/*
 * Builds, prints and saves the application manager's reports: single-barcode sheets, the
 * scanned-data view report, and the DL parsing, UDI parsing and bi-optic configuration reports.
 * Each printable report follows the same call order. Initialize loads paper sizes, orientation and
 * margins from stored preferences into the shared NGPrint object and gives header data to the
 * report object. Refresh pushes the NGPrint layout back into the report object and regenerates
 * PrintObject.Document, and then Print or Save runs. Margins travel as hundredths: a preference
 * value is divided by 100 for NGPrint, then multiplied by 100 and truncated to int for the report
 * object. Methods that return bool log any exception and return false, while the Print methods
 * have no catch, so their exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Windows.Forms;


using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using NGSolutionGlobals;
using NGReporter;
using System.Globalization;
using System.Timers;
using NGVendor;
using NGSynapseCodec;



namespace NGApplicationManager
{
    public partial class ApplicationManager : ISFDApplicationManagerHelper, IScannerDataProvider
    {
        /// <summary>
        /// Writes the single-barcode report chosen by SingleBarcodeReportType to fileName, using
        /// the report object that matches that type. It returns false without writing for a type
        /// not listed in the switch, and false after logging when the save throws. It returns true
        /// only after one of the listed cases has saved.
        /// </summary>
        public bool SaveSingleBarcodeReport(string fileName)
        {
            try
            {
                bool XPSReport = false;
                // There is one case per barcode type, and the branches differ only in which report
                // object they save.
                switch (SingleBarcodeReportType)
                {
                    case BarcodeTypes.PAIRING:
                        if (XPSReport)
                        {
                            PairingHostBarcodeReportObj.SaveXPSReport(fileName);
                        }
                        else
                        {
                            PairingHostBarcodeReportObj.SaveRTFReport(fileName);
                        }
                        break;
                    case BarcodeTypes.PAIRING_SSI:
                        if (XPSReport)
                        {
                            PairingCradleBarcodeReportObj.SaveXPSReport(fileName);
                        }
                        else
                        {
                            PairingCradleBarcodeReportObj.SaveRTFReport(fileName);
                        }
                        break;
                    case BarcodeTypes.USB_COMMS:
                        if (XPSReport)
                        {
                            USBCommBarcodeReportObj.SaveXPSReport(fileName);
                        }
                        else
                        {
                            USBCommBarcodeReportObj.SaveRTFReport(fileName);
                        }
                        break;
                    case BarcodeTypes.PAIRING_SPPMASTER:
                        if (XPSReport)
                        {
                            PairingSPPMasterBarcodeReportObj.SaveXPSReport(fileName);
                        }
                        else
                        {
                            PairingSPPMasterBarcodeReportObj.SaveRTFReport(fileName);
                        }
                        break;
                    case BarcodeTypes.PAIRING_SPPSLAVE:
                        if (XPSReport)
                        {
                            PairingSPPSlaveBarcodeReportObj.SaveXPSReport(fileName);
                        }
                        else
                        {
                            PairingSPPSlaveBarcodeReportObj.SaveRTFReport(fileName);
                        }
                        break;
                    case BarcodeTypes.PAIRING_HIDPSLAVE:
                        if (XPSReport)
                        {
                            PairingHIDPSlaveBarcodeReportObj.SaveXPSReport(fileName);
                        }
                        else
                        {
                            PairingHIDPSlaveBarcodeReportObj.SaveRTFReport(fileName);
                        }
                        break;
                    case BarcodeTypes.SPCI:
                        if (XPSReport)
                        {
                            SPCIBarcodeReportObj.SaveXPSReport(fileName);
                        }
                        else
                        {
                            SPCIBarcodeReportObj.SaveRTFReport(fileName);
                        }
                        break;
                    case BarcodeTypes.REBOOTSCANNER:
                        if (XPSReport)
                        {
                            RebootScannerBarcodeReportObj.SaveXPSReport(fileName);
                        }
                        else
                        {
                            RebootScannerBarcodeReportObj.SaveRTFReport(fileName);
                        }
                        break;
                    case BarcodeTypes.DEFAULTS:
                        if (XPSReport)
                        {
                            DefaultsBarcodeReportObj.SaveXPSReport(fileName);
                        }
                        else
                        {
                            DefaultsBarcodeReportObj.SaveRTFReport(fileName);
                        }
                        break;
                    case BarcodeTypes.TRIGGER:
                        if (XPSReport)
                        {
                            TriggerBarcodeReportObj.SaveXPSReport(fileName);
                        }
                        else
                        {
                            TriggerBarcodeReportObj.SaveRTFReport(fileName);
                        }
                        break;
                    // An unlisted type is reported as a failure rather than saved through some
                    // other report object.
                    default:
                        return false;
                }
            }
            catch (Exception exc)
            {
                // The full exception text goes to the log, and the caller sees only false.
                ReporterUtil.LogError(exc.ToString(), exc);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the data view print preview from ReportData and the layout held in PrintObject.
        /// It fills the report's info object with scanner and session details, rebuilds its item
        /// list, copies margins and paper size from PrintObject, and stores a newly generated fixed
        /// document in PrintObject.Document. It returns false after logging when any step throws,
        /// for example when ReportData.DataViewScannerObj or its Scanner.PlugIn is null.
        /// </summary>
        public bool RefreshDataViewReportPrintDialog(ReportConfigData ReportData, ref NGPrint PrintObject)
        {
            try
            {

                // The info object comes from the report itself. It is modified in place and then
                // handed back through SetDataViewReportInfo below.
                DataViewReportInfo info = DataViewReportObj.GetDataReportViewInfo();
                info.ModelNumber = ReportData.DataViewScannerObj.Model;
                info.SerialNumber = ReportData.DataViewScannerObj.SerialNumber;
                info.ConfigName = ReportData.DataViewScannerObj.ConfigurationName;
                info.FirmwareVersion = ReportData.DataViewScannerObj.Firmware;
                info.PlugInName = ReportData.DataViewScannerObj.Scanner.PlugIn.FullName;
                info.ReportType = ReportData.ReportType;
                info.Mode = ReportData.Mode;
                info.SessionStart = ReportData.SessionStart;
                info.TotalScans = ReportData.TotalScans;

                SummaryReportInfo summaryinfo = new SummaryReportInfo();
                // The print date is the current culture's short date pattern and short time
                // pattern joined by one space, taken from two separate DateTime.Now reads.
                summaryinfo.FilePrintDate = DateTime.Now.ToString("d", DateTimeFormatInfo.CurrentInfo) + " " + DateTime.Now.ToString("t", DateTimeFormatInfo.CurrentInfo);
                summaryinfo.ScannerBitmap = ReportData.DataViewScannerObj.Scanner.PlugIn.Picture;

                // Clearing first stops items from an earlier refresh from piling up, since the
                // list is rebuilt from ReportData on every call.
                info.DataVieItemList.Clear();
                // Null entries in DataViewScanItem are skipped, so the report can list fewer rows
                // than DataViewScanItem.Count. For example, three entries with one null give two
                // rows.
                for (int i = 0; i < ReportData.DataViewScanItem.Count; i++)
                {
                    // A new DataViewInfo is built for each entry, and its fields are assigned one
                    // by one from the source item.
                    DataViewInfo DataItem = new DataViewInfo();

                    if (ReportData.DataViewScanItem[i] != null)
                    {
                        DataViewInfo item = ReportData.DataViewScanItem[i];
                        DataItem.ItemTime = item.ItemTime;
                        DataItem.ItemType = item.ItemType;
                        DataItem.ItemTypeDesc = item.ItemTypeDesc;
                        DataItem.ItemLength = item.ItemLength;
                        DataItem.ItemMode = item.ItemMode;
                        DataItem.SanDataOutput = item.SanDataOutput;
                        DataItem.RawData = item.RawData;
                        DataItem.ImageData = item.ImageData;
                        info.DataVieItemList.Add(DataItem);
                    }
                }
                // The cast to int truncates. For example, a PrintObject margin of 0.755 becomes
                // 75, not 76.
                DataViewReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                DataViewReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                DataViewReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                DataViewReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                // For this report the orientation is fixed to landscape here, whatever
                // PrintObject.Landscape holds. PrintDataViewReport uses PrintObject.Landscape
                // instead.
                DataViewReportObj.PageOrientation = ReportOrientation.LANDSCAPE;
                DataViewReportObj.DisplaySpecialChars = ReportData.DisplaySpecialChars;
                summaryinfo.FooterBitmap = VendorInfo.GetImage("PrintFooterLogo");
                DataViewReportObj.SetDataViewReportInfo(info);
                DataViewReportObj.SetSummaryInfo(summaryinfo);
                // PageSizeListIndex selects among the names that Initialize appended to
                // PrintObject.PageSizeList.
                DataViewReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;

                // Because Document is cleared before generation, PrintObject is left with no
                // document, rather than the previous preview, when GenerateFixedDocumentReport
                // throws.
                PrintObject.Document = null;
                PrintObject.Document = DataViewReportObj.GenerateFixedDocumentReport();
            }
            catch (Exception exc)
            {
                ReporterUtil.LogError(exc.ToString(), exc);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Prepares PrintObject and the data view report before the first refresh. It initializes
        /// the report, sets landscape, appends paper-size names, loads the margins and page-size
        /// index from preferences, and sets the logo and the CSV title-row flag.
        /// RefreshDataViewReportPrintDialog relies on the margins and PageSizeListIndex this leaves
        /// in PrintObject. Returns false after logging on any exception.
        /// </summary>
        public bool InitializeDataViewReportPrintDialog(ref NGPrint PrintObject)
        {
            try
            {

                // The resource info is read here and written back through SetResourceInfo at the
                // end, carrying the logo set below.
                ResourceInfo resourceinfoReport = DataViewReportObj.GetResourceInfo();


                DataViewReportObj.InitDataViewReport();
                DataViewReportObj.PageOrientation = ReportOrientation.LANDSCAPE;
                // PrintObject.Landscape follows the report orientation assigned on the line above.
                if (DataViewReportObj.PageOrientation == ReportOrientation.PORTRAIT)
                {
                    PrintObject.Landscape = false;
                }
                else
                {
                    PrintObject.Landscape = true;
                }
                // GetPaperSizeList is enumerated without a type, and each element is cast to
                // KeyValuePair<string, PaperType>. Any other element type throws
                // InvalidCastException and ends initialization with false. Names are appended to
                // whatever PageSizeList already holds, in enumeration order.
                IEnumerator Enm = DataViewReportObj.GetPaperSizeList().GetEnumerator();
                while (Enm.MoveNext())
                {
                    KeyValuePair<string, PaperType> pair = (KeyValuePair<string, PaperType>)Enm.Current;
                    PrintObject.PageSizeList.Add(pair.Value.PaperName);
                }

                // Each margin falls back to 100 hundredths, which is 1.0 in PrintObject, when its
                // preference is missing or cannot be parsed.
                double leftMarg = 100;
                double RightMarg = 100;
                double TopMarg = 100;
                double BottomMarg = 100;

                // A failed TryParse writes 0 to its out variable, so the value must be reset to
                // 100 afterwards; without the reset a bad preference would give a zero margin. For
                // example, a stored 50 gives LeftMargin 0.5, and an empty value gives 1.0. Parsing
                // follows the current culture's number format.
                if (!double.TryParse(GetManager().Resources.PreferenceGet("100103"), out leftMarg))
                    leftMarg = 100;
                PrintObject.LeftMargin = leftMarg / 100;
                if (!double.TryParse(GetManager().Resources.PreferenceGet("100104"), out RightMarg))
                    RightMarg = 100;
                PrintObject.RightMargin = RightMarg / 100;
                if (!double.TryParse(GetManager().Resources.PreferenceGet("100101"), out TopMarg))
                    TopMarg = 100;
                PrintObject.TopMargin = TopMarg / 100;
                if (!double.TryParse(GetManager().Resources.PreferenceGet("100102"), out BottomMarg))
                    BottomMarg = 100;
                PrintObject.BottomMargin = BottomMarg / 100;

                // Unlike the margins, the page-size index falls back to 0. byte.TryParse yields 0
                // on failure and for values outside 0 to 255, such as 300 or -1.
                byte PageSizeIndex = 0;
                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out PageSizeIndex);
                PrintObject.PageSizeListIndex = PageSizeIndex;

                resourceinfoReport.LogoBitmap = VendorInfo.GetImage("PrintLogo");

                bool showTitleRow = true;
                // The CSV title row stays shown unless the reporter setting parses as false. A
                // failed TryParse writes false, which is why the value is reset to true for a
                // missing or unparsable setting.
                if (!bool.TryParse(GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/show-csv-title"), out showTitleRow))
                {
                    showTitleRow = true;
                }
                DataViewReportObj.CSVTitleRowVisable = showTitleRow;

                DataViewReportObj.SetResourceInfo(resourceinfoReport);

            }
            catch (Exception exc)
            {
                ReporterUtil.LogError(exc.ToString(), exc);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Prints the data view report, first copying orientation, margins and paper size from
        /// PrintObject when it is given. With a null PrintObject the report prints with the layout
        /// it already holds. There is no catch, so printing errors reach the caller.
        /// </summary>
        public void PrintDataViewReport(ref NGPrint PrintObject)
        {
            if (PrintObject != null)
            {
                // Here the orientation follows the user's Landscape choice in PrintObject, unlike
                // the refresh, which forces landscape.
                DataViewReportObj.PageOrientation = PrintObject.Landscape ? ReportOrientation.LANDSCAPE : ReportOrientation.PORTRAIT;
                DataViewReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                DataViewReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                DataViewReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                DataViewReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                DataViewReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;
            }
            DataViewReportObj.PrintReport();
        }

        /// <summary>
        /// Saves the data view report as CSV when fileName ends in .csv in any letter case, such as
        /// Scan.CSV, and as RTF for any other name. A null fileName throws inside the try, so it is
        /// logged and returns false.
        /// </summary>
        public bool SaveDataViewReport(string fileName)
        {
            try
            {
                if (fileName.ToLower().EndsWith(".csv"))
                {
                    DataViewReportObj.SaveCSVReport(fileName);
                }
                else
                {
                    DataViewReportObj.SaveRTFReport(fileName);
                }
            }
            catch (Exception exc)
            {
                ReporterUtil.LogError(exc.ToString(), exc);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Always writes CSV, whatever extension fileName has, and follows the same
        /// log-and-return-false rule as the other save methods.
        /// </summary>
        public bool SaveCSVDataViewReport(string fileName)
        {
            try
            {
                DataViewReportObj.SaveCSVReport(fileName);
            }
            catch (Exception exc)
            {
                ReporterUtil.LogError(exc.ToString(), exc);
                return false;
            }
            return true;
        }


        /// <summary>
        /// Prepares the DL parsing report and PrintObject from ScannerObj. It initializes the
        /// report, sets the hyperlink and logo, appends paper sizes, and loads orientation, margins
        /// and page-size index from preferences. It then fills a DLParsingReportInfo header and
        /// passes the scanner on for parameter content. Refresh, Save and Print for this report
        /// work from what is set here. Returns false after logging on any exception, including a
        /// null ScannerObj or Plugin.
        /// </summary>
        public bool InitializeDLParsingReportPrintDialog(Scanner ScannerObj, ref NGPrint PrintObject)
        {
            try
            {

                DLParsingReportObj.InitDLParsingReport();
                ResourceInfo resourceinfoReport = DLParsingReportObj.GetResourceInfo();
                // The hyperlink comes from the application settings node and is written back,
                // together with the logo, through SetResourceInfo below.
                resourceinfoReport.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink");

                IEnumerator Enm = DLParsingReportObj.GetPaperSizeList().GetEnumerator();
                while (Enm.MoveNext())
                {
                    KeyValuePair<string, PaperType> pair = (KeyValuePair<string, PaperType>)Enm.Current;
                    PrintObject.PageSizeList.Add(pair.Value.PaperName);
                }

                // The report is landscape only when the stored integer equals
                // ReportOrientation.LANDSCAPE. A failed TryParse leaves 0, which is compared like
                // any stored value.
                int porient = 0;
                Int32.TryParse(GetManager().Resources.PreferenceGet("100105"), out porient);
                if (porient == (int)ReportOrientation.LANDSCAPE)
                {
                    PrintObject.Landscape = true;
                }
                else
                {
                    PrintObject.Landscape = false;
                }
                // Margins and the page-size index follow the same hundredths rule and the same
                // fallbacks as the data view dialog.
                double leftMarg = 100;
                double RightMarg = 100;
                double TopMarg = 100;
                double BottomMarg = 100;

                if (!double.TryParse(GetManager().Resources.PreferenceGet("100103"), out leftMarg))
                    leftMarg = 100;
                PrintObject.LeftMargin = leftMarg / 100;
                if (!double.TryParse(GetManager().Resources.PreferenceGet("100104"), out RightMarg))
                    RightMarg = 100;
                PrintObject.RightMargin = RightMarg / 100;
                if (!double.TryParse(GetManager().Resources.PreferenceGet("100101"), out TopMarg))
                    TopMarg = 100;
                PrintObject.TopMargin = TopMarg / 100;
                if (!double.TryParse(GetManager().Resources.PreferenceGet("100102"), out BottomMarg))
                    BottomMarg = 100;
                PrintObject.BottomMargin = BottomMarg / 100;

                byte PageSizeIndex = 0;
                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out PageSizeIndex);
                PrintObject.PageSizeListIndex = PageSizeIndex;

                resourceinfoReport.LogoBitmap = VendorInfo.GetImage("PrintLogo");
                DLParsingReportObj.SetResourceInfo(resourceinfoReport);

                // The plug-in's full name fills both SerialNumber and PlugInName, and the print
                // date uses the current culture's default DateTime format.
                DLParsingReportInfo info = new DLParsingReportInfo();
                info.ScannerName = ScannerObj.Family;
                info.SerialNumber = ScannerObj.Plugin.FullName;
                info.ConfigFileName = ScannerObj.ConfigName;
                info.FileVersion = ScannerObj.ConfigFileVersion;
                info.FilePrintDate = DateTime.Now.ToString();
                // The dd-MMM-yy pattern formats with the current culture, so the month
                // abbreviation is localized.
                info.FileModifyDate = ScannerObj.ConfigFileModifiedDate.ToString("dd-MMM-yy");
                info.ScannerBitmap = ScannerObj.Plugin.Picture;
                info.FirmwareVersion = ScannerObj.Plugin.Revision;
                // Only the file-name part of the configuration path goes into the report.
                info.WindowsFileName = System.IO.Path.GetFileName(ScannerObj.ConfigFileName);
                info.PlugInName = ScannerObj.Plugin.FullName;
                info.Notes = ScannerObj.Notes;
                // When parsing parameters are present, the supported date and gender format flags
                // and the first rule's name are taken. Rules[0] needs at least one rule, and an
                // empty list throws and ends with false. Without parameters, the rule name and
                // format texts are set to empty strings and the support flags keep the new
                // object's defaults.
                if (ScannerObj.DLParsingParameterCat != null)
                {
                    info.DLParsingDateFormatSupported = ScannerObj.DLParsingParameterCat.GlobalData.SupportDateFormats;
                    info.DLParsingGenderFormatSupported = ScannerObj.DLParsingParameterCat.GlobalData.SupportGenderOptions;
                    info.DLParsingRuleName = ScannerObj.DLParsingParameterCat.Rules[0].RuleName;
                }
                else
                {
                    info.DLParsingRuleName = "";
                    info.DLParsingDateFormat = "";
                    info.DLParsingGenderFormat = "";
                }
                info.FooterBitmap = VendorInfo.GetImage("PrintFooterLogo");
                // The header and the scanner are handed over after the resource info, and
                // RefreshDLParsingReportPrintDialog generates its document from them.
                DLParsingReportObj.SetDLParsingInfo(info);
                DLParsingReportObj.SetParamInfo(ScannerObj);
            }
            catch (Exception exc)
            {
                ReporterUtil.LogError(exc.ToString(), exc);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Regenerates the DL parsing preview after the user changes the layout. Only margins,
        /// orientation and paper size are copied from PrintObject, and the report content stays
        /// whatever InitializeDLParsingReportPrintDialog last set. Document is cleared and then
        /// replaced, so a failed generation leaves it null and returns false.
        /// </summary>
        public bool RefreshDLParsingReportPrintDialog(Scanner ScannerObj, ref NGPrint PrintObject)
        {
            try
            {
                // Margins go back to hundredths with truncation. For example, a PrintObject
                // LeftMargin of 1.0 gives 100.
                DLParsingReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                DLParsingReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                DLParsingReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                DLParsingReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);

                // Landscape true maps to LANDSCAPE and false to PORTRAIT, so this refresh keeps
                // the user's choice.
                DLParsingReportObj.PageOrientation = PrintObject.Landscape ? ReportOrientation.LANDSCAPE : ReportOrientation.PORTRAIT;
                DLParsingReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;

                PrintObject.Document = null;
                PrintObject.Document = DLParsingReportObj.GenerateFixedDocumentReport();
            }
            catch (Exception exc)
            {
                ReporterUtil.LogError(exc.ToString(), exc);
                return false;
            }

            return true;
        }
        /// <summary>
        /// DL parsing reports are saved only as RTF, whatever extension fileName has.
        /// </summary>
        public bool SaveDLParsingReport(string fileName)
        {
            try
            {
                DLParsingReportObj.SaveRTFReport(fileName);
            }
            catch (Exception exc)
            {
                ReporterUtil.LogError(exc.ToString(), exc);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Applies the same layout copy as the refresh and then prints. A null PrintObject prints
        /// with the report's existing layout, and exceptions are not caught.
        /// </summary>
        public void PrintDLParsingReport(ref NGPrint PrintObject)
        {
            if (PrintObject != null)
            {
                DLParsingReportObj.PageOrientation = PrintObject.Landscape ? ReportOrientation.LANDSCAPE : ReportOrientation.PORTRAIT;
                DLParsingReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                DLParsingReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                DLParsingReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                DLParsingReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                DLParsingReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;
            }
            DLParsingReportObj.PrintReport();
        }

        /// <summary>
        /// Prepares the UDI parsing report in the same order as the DL parsing dialog:
        /// initialization, hyperlink, paper sizes, orientation, margins, page size and logo. It
        /// then builds a header from ScannerObj and passes the scanner on for parameter content.
        /// Returns false after logging on any exception.
        /// </summary>
        public bool InitializeUDIParsingReportPrintDialog(Scanner ScannerObj, ref NGPrint PrintObject)
        {
            try
            {

                UDIParsingReportObj.InitUDIParsingReport();
                ResourceInfo resourceinfoReport = UDIParsingReportObj.GetResourceInfo();
                resourceinfoReport.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink");

                IEnumerator Enm = UDIParsingReportObj.GetPaperSizeList().GetEnumerator();
                while (Enm.MoveNext())
                {
                    KeyValuePair<string, PaperType> pair = (KeyValuePair<string, PaperType>)Enm.Current;
                    PrintObject.PageSizeList.Add(pair.Value.PaperName);
                }

                // The orientation rule matches the DL parsing dialog: landscape only when the
                // parsed integer equals LANDSCAPE.
                int porient = 0;
                Int32.TryParse(GetManager().Resources.PreferenceGet("100105"), out porient);
                if (porient == (int)ReportOrientation.LANDSCAPE)
                {
                    PrintObject.Landscape = true;
                }
                else
                {
                    PrintObject.Landscape = false;
                }
                double leftMarg = 100;
                double RightMarg = 100;
                double TopMarg = 100;
                double BottomMarg = 100;

                if (!double.TryParse(GetManager().Resources.PreferenceGet("100103"), out leftMarg))
                    leftMarg = 100;
                PrintObject.LeftMargin = leftMarg / 100;
                if (!double.TryParse(GetManager().Resources.PreferenceGet("100104"), out RightMarg))
                    RightMarg = 100;
                PrintObject.RightMargin = RightMarg / 100;
                if (!double.TryParse(GetManager().Resources.PreferenceGet("100101"), out TopMarg))
                    TopMarg = 100;
                PrintObject.TopMargin = TopMarg / 100;
                if (!double.TryParse(GetManager().Resources.PreferenceGet("100102"), out BottomMarg))
                    BottomMarg = 100;
                PrintObject.BottomMargin = BottomMarg / 100;

                byte PageSizeIndex = 0;
                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out PageSizeIndex);
                PrintObject.PageSizeListIndex = PageSizeIndex;

                resourceinfoReport.LogoBitmap = VendorInfo.GetImage("PrintLogo");
                UDIParsingReportObj.SetResourceInfo(resourceinfoReport);

                UDIParsingReportInfo info = new UDIParsingReportInfo();
                info.ScannerName = ScannerObj.Family;
                info.SerialNumber = ScannerObj.Plugin.FullName;
                info.ConfigFileName = ScannerObj.ConfigName;
                info.FileVersion = ScannerObj.ConfigFileVersion;
                info.FilePrintDate = DateTime.Now.ToString();
                info.FileModifyDate = ScannerObj.ConfigFileModifiedDate.ToString("dd-MMM-yy");
                info.ScannerBitmap = ScannerObj.Plugin.Picture;
                info.FirmwareVersion = ScannerObj.Plugin.Revision;
                info.WindowsFileName = System.IO.Path.GetFileName(ScannerObj.ConfigFileName);
                info.PlugInName = ScannerObj.Plugin.FullName;
                info.Notes = ScannerObj.Notes;
                // When UDI parameters are present, the date and GRAI formatting support flags and
                // the selected parsing standard's name are used, and a null
                // SelectedParsingStandard throws and ends with false. Otherwise the rule name and
                // format texts become empty strings.
                if (ScannerObj.UdiParameterCat != null)
                {
                    info.UDIParsingDateFormatSupported = ScannerObj.UdiParameterCat.GlobalData.IsDateFormattingSupported;
                    info.UDIParsingGRAIFormatSupported = ScannerObj.UdiParameterCat.GlobalData.IsGRAIFormattingSupported;
                    info.UDIParsingRuleName = ScannerObj.UdiParameterCat.SelectedParsingStandard.Name;
                }
                else
                {
                    info.UDIParsingRuleName = "";
                    info.UDIParsingDateFormat = "";
                    info.UDIParsingGraiFormat = "";
                }
                info.FooterBitmap = VendorInfo.GetImage("PrintFooterLogo");
                UDIParsingReportObj.SetUDIParsingInfo(info);
                UDIParsingReportObj.SetParamInfo(ScannerObj);

            }
            catch (Exception exc)
            {
                ReporterUtil.LogError(exc.ToString(), exc);
                return false;
            }
            return true;

        }
        /// <summary>
        /// Pushes the PrintObject layout into the UDI report and regenerates the preview document.
        /// The content comes from the last initialization.
        /// </summary>
        public bool RefreshUDIParsingReportPrintDialog(Scanner ScannerObj, ref NGPrint PrintObject)
        {
            try
            {

                UDIParsingReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                UDIParsingReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                UDIParsingReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                UDIParsingReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);

                UDIParsingReportObj.PageOrientation = PrintObject.Landscape ? ReportOrientation.LANDSCAPE : ReportOrientation.PORTRAIT;
                UDIParsingReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;

                // The document is cleared first, so when generation throws, Document stays null
                // and the method returns false.
                PrintObject.Document = null;
                PrintObject.Document = UDIParsingReportObj.GenerateFixedDocumentReport();
            }
            catch (Exception exc)
            {
                ReporterUtil.LogError(exc.ToString(), exc);
                return false;
            }

            return true;
        }
        /// <summary>
        /// UDI parsing reports are saved only as RTF.
        /// </summary>
        public bool SaveUDIParsingReport(string fileName)
        {
            try
            {
                UDIParsingReportObj.SaveRTFReport(fileName);
            }
            catch (Exception exc)
            {
                ReporterUtil.LogError(exc.ToString(), exc);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Prints the UDI report, applying the PrintObject layout first when PrintObject is not
        /// null. Exceptions reach the caller.
        /// </summary>
        public void PrintUDIParsingReport(ref NGPrint PrintObject)
        {
            if (PrintObject != null)
            {
                UDIParsingReportObj.PageOrientation = PrintObject.Landscape ? ReportOrientation.LANDSCAPE : ReportOrientation.PORTRAIT;
                UDIParsingReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                UDIParsingReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                UDIParsingReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                UDIParsingReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                UDIParsingReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;
            }
            UDIParsingReportObj.PrintReport();
        }


        /// <summary>
        /// Prepares the bi-optic report in the same way as the parsing reports, but its header has
        /// no parsing-specific fields. It carries only scanner, configuration file, firmware,
        /// plug-in and notes details plus the footer logo. Returns false after logging on any
        /// exception.
        /// </summary>
        public bool InitializeBiOpticReportPrintDialog(Scanner ScannerObj, ref NGPrint PrintObject)
        {
            try
            {

                BiOpticReportObj.InitBiOpticReport();
                ResourceInfo resourceinfoReport = BiOpticReportObj.GetResourceInfo();
                resourceinfoReport.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink");

                IEnumerator Enm = BiOpticReportObj.GetPaperSizeList().GetEnumerator();
                while (Enm.MoveNext())
                {
                    KeyValuePair<string, PaperType> pair = (KeyValuePair<string, PaperType>)Enm.Current;
                    PrintObject.PageSizeList.Add(pair.Value.PaperName);
                }

                // The orientation, margin and page-size preferences are read with the same rules
                // and fallbacks as the parsing dialogs.
                int porient = 0;
                Int32.TryParse(GetManager().Resources.PreferenceGet("100105"), out porient);
                if (porient == (int)ReportOrientation.LANDSCAPE)
                {
                    PrintObject.Landscape = true;
                }
                else
                {
                    PrintObject.Landscape = false;
                }
                double leftMarg = 100;
                double RightMarg = 100;
                double TopMarg = 100;
                double BottomMarg = 100;

                if (!double.TryParse(GetManager().Resources.PreferenceGet("100103"), out leftMarg))
                    leftMarg = 100;
                PrintObject.LeftMargin = leftMarg / 100;
                if (!double.TryParse(GetManager().Resources.PreferenceGet("100104"), out RightMarg))
                    RightMarg = 100;
                PrintObject.RightMargin = RightMarg / 100;
                if (!double.TryParse(GetManager().Resources.PreferenceGet("100101"), out TopMarg))
                    TopMarg = 100;
                PrintObject.TopMargin = TopMarg / 100;
                if (!double.TryParse(GetManager().Resources.PreferenceGet("100102"), out BottomMarg))
                    BottomMarg = 100;
                PrintObject.BottomMargin = BottomMarg / 100;

                byte PageSizeIndex = 0;
                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out PageSizeIndex);
                PrintObject.PageSizeListIndex = PageSizeIndex;

                resourceinfoReport.LogoBitmap = VendorInfo.GetImage("PrintLogo");
                BiOpticReportObj.SetResourceInfo(resourceinfoReport);

                // As in the parsing reports, SerialNumber and PlugInName both take the plug-in's
                // full name, and only the file-name part of the configuration path is kept.
                BiOpticReportInfo info = new BiOpticReportInfo();
                info.ScannerName = ScannerObj.Family;
                info.SerialNumber = ScannerObj.Plugin.FullName;
                info.ConfigFileName = ScannerObj.ConfigName;
                info.FileVersion = ScannerObj.ConfigFileVersion;
                info.FilePrintDate = DateTime.Now.ToString();
                info.FileModifyDate = ScannerObj.ConfigFileModifiedDate.ToString("dd-MMM-yy");
                info.ScannerBitmap = ScannerObj.Plugin.Picture;
                info.FirmwareVersion = ScannerObj.Plugin.Revision;
                info.WindowsFileName = System.IO.Path.GetFileName(ScannerObj.ConfigFileName);
                info.PlugInName = ScannerObj.Plugin.FullName;
                info.Notes = ScannerObj.Notes;
                info.FooterBitmap = VendorInfo.GetImage("PrintFooterLogo");
                BiOpticReportObj.SetBiOpticReportInfo(info);
                // The scanner object itself is passed on for the report's parameter content.
                BiOpticReportObj.SetParamInfo(ScannerObj);

            }
            catch (Exception exc)
            {
                ReporterUtil.LogError(exc.ToString(), exc);
                return false;
            }
            return true;

        }
        /// <summary>
        /// Copies margins, orientation and paper size from PrintObject into the bi-optic report and
        /// regenerates PrintObject.Document. It returns false after logging if generation throws,
        /// leaving Document null.
        /// </summary>
        public bool RefreshBiOpticReportPrintDialog(Scanner ScannerObj, ref NGPrint PrintObject)
        {
            try
            {

                BiOpticReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                BiOpticReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                BiOpticReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                BiOpticReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);

                BiOpticReportObj.PageOrientation = PrintObject.Landscape ? ReportOrientation.LANDSCAPE : ReportOrientation.PORTRAIT;
                BiOpticReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;

                PrintObject.Document = null;
                PrintObject.Document = BiOpticReportObj.GenerateFixedDocumentReport();
            }
            catch (Exception exc)
            {
                ReporterUtil.LogError(exc.ToString(), exc);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Bi-optic reports are saved only as RTF.
        /// </summary>
        public bool SaveBiOpticReport(string fileName)
        {
            try
            {
                BiOpticReportObj.SaveRTFReport(fileName);
            }
            catch (Exception exc)
            {
                ReporterUtil.LogError(exc.ToString(), exc);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Prints the bi-optic report, applying the PrintObject layout first when PrintObject is
        /// given. There is no exception handling here.
        /// </summary>
        public void PrintBiOpticReport(ref NGPrint PrintObject)
        {
            if (PrintObject != null)
            {
                BiOpticReportObj.PageOrientation = PrintObject.Landscape ? ReportOrientation.LANDSCAPE : ReportOrientation.PORTRAIT;
                BiOpticReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                BiOpticReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                BiOpticReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                BiOpticReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                BiOpticReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;
            }
            BiOpticReportObj.PrintReport();
        }
        /// <summary>
        /// Forwards to PrintStatisticsReport with the same PrintObject reference.
        /// </summary>
        public void PrintStatsReport(ref NGPrint PrintObject)
        {
            PrintStatisticsReport(ref PrintObject);
        }
    }
}
