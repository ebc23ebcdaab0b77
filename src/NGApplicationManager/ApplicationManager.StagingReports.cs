/*
 * Fills, lays out, prints and saves four staging reports: the full staging report and three
 * scanner-list reports (general, online and offline), each held in its own report object. Each
 * report has an Initialize method that loads paper names, margins, the page size index, the logo
 * and the CSV title setting into the shared NGPrint object. Its Refresh method copies scanner rows
 * from ReportConfigData into the report object and renders a fixed document back into NGPrint. Its
 * Print and Save methods push the dialog's layout back and output the report. Initialize must run
 * before Refresh, because Refresh reads its margins and page size from NGPrint. Bool-returning
 * methods log any exception and return false; the Print methods let exceptions escape.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using System.Xml.Serialization;
using System.ServiceProcess;

using NGSolutionGlobals;
using NGStatistics;
using NGADFMachine;
using NGWebServiceManager;

namespace NGApplicationManager
{
    public partial class ApplicationManager : ISFDApplicationManagerHelper, IScannerDataProvider
    {
        #region IApplicationManagerHelper Members

        /// <summary>
        /// Rebuilds the full staging report from ReportData and places a freshly rendered fixed
        /// document in PrintObject.Document. Margins and paper size come from PrintObject, so
        /// InitializeStagingReportPrintDialog should have filled it first. Returns false after
        /// logging if any step throws, including a bad cast of a scan item.
        /// </summary>
        public bool RefreshStagingReportPrintDialog(ReportConfigData ReportData, ref NGPrint PrintObject)
        {
            try
            {
                NGReporter.SummaryReportInfo summaryinfo = new NGReporter.SummaryReportInfo();
                // Print stamp is the current culture's short date, a space, then its short time,
                // taken when the report is refreshed rather than when it is printed.
                summaryinfo.FilePrintDate = DateTime.Now.ToString("d", DateTimeFormatInfo.CurrentInfo) +
                    " " + DateTime.Now.ToString("t", DateTimeFormatInfo.CurrentInfo);


                // The report object's own info instance is reused and refilled, so its row list is
                // cleared first; without the Clear, each refresh would append another copy of
                // every scanner.
                NGReporter.StagingReportInfo stagingreportinfo = StagingReportObj.GetStagingReportInfo();
                stagingreportinfo.StagingScannerList.Clear();
                // One report row is built per scan item, in ReportScanItem order, and the row list
                // keeps that order.
                for (int i = 0; i < ReportData.ReportScanItem.Count; i++)
                {
                    NGReporter.ScannerStagingInfo scannerstagingitem = new NGReporter.ScannerStagingInfo();
 
                    // SPCI items have no family, host, serial or model in this report, so those
                    // columns get empty strings rather than being left unset.
                    if (ReportData.ReportScanItem[i] is SPCIScanner)
                    {
                        SPCIScanner spcitem = (SPCIScanner)ReportData.ReportScanItem[i];
                        scannerstagingitem.scannerFamily = "";
                        scannerstagingitem.HostName = "";
                        scannerstagingitem.serialNumber = "";
                        scannerstagingitem.modelNumber = "";
                        scannerstagingitem.DateTimeStamp = spcitem.DateTimeStamp;
                        scannerstagingitem.DateofManufacture = spcitem.DateOfManufacture;
                        scannerstagingitem.DateofEProg = spcitem.DateofEProgramming;
                        scannerstagingitem.FirmwareVersion = spcitem.Firmware;
                        scannerstagingitem.ConfigFileName = spcitem.ConfigName;
                        scannerstagingitem.ConfigFileVersion = spcitem.ConfigFileVersion;
                        scannerstagingitem.Activity = spcitem.Activity;
                        scannerstagingitem.Status = spcitem.Status;
                        stagingreportinfo.StagingScannerList.Add(scannerstagingitem);
                    }
                    else
                    {
                        // Every item that is not an SPCIScanner is cast to RSMScanner; any other
                        // type throws InvalidCastException, which the catch turns into a false
                        // return. Rows added before the failing item stay in the list.
                        RSMScanner rsmitem = (RSMScanner)ReportData.ReportScanItem[i];
                        scannerstagingitem.scannerFamily = rsmitem.PlugIn.Family.ToString();
                        // A scanner with no host address gets an empty host column instead of
                        // throwing on ToString.
                        if (rsmitem.HostIPAddress != null)
                            scannerstagingitem.HostName = rsmitem.HostIPAddress.ToString();
                        else
                            scannerstagingitem.HostName = "";
                        scannerstagingitem.serialNumber = rsmitem.SerialNumber;
                        scannerstagingitem.modelNumber = rsmitem.Model;
                        scannerstagingitem.DateTimeStamp = rsmitem.DateTimeStamp;
                        scannerstagingitem.DateofManufacture = rsmitem.DateOfManufacture;
                        scannerstagingitem.DateofEProg = rsmitem.DateofEProgramming;
                        scannerstagingitem.FirmwareVersion = rsmitem.Firmware;
                        scannerstagingitem.ConfigFileName = rsmitem.ConfigName;
                        scannerstagingitem.ConfigFileVersion = rsmitem.ConfigFileVersion;
                        scannerstagingitem.Activity = rsmitem.Activity;
                        scannerstagingitem.Status = rsmitem.Status;
                        stagingreportinfo.StagingScannerList.Add(scannerstagingitem);
                    }
                }

                // The count comes from ReportData.ScannerTotal, not from the number of rows built
                // above, so the two can differ if the caller's total does not match
                // ReportScanItem.
                stagingreportinfo.scannerCnt = ReportData.ScannerTotal;
                // Session start and end and the error count are copied only into this full staging
                // report; the scanner-list refreshes below do not set them.
                stagingreportinfo.SessionStart = ReportData.SessionStart;
                stagingreportinfo.SessionStartDate = ReportData.SessionStartDate;
                stagingreportinfo.SessionEndDate = ReportData.SessionEndDate;
                stagingreportinfo.SessionEnd = ReportData.SessionEnd;
                stagingreportinfo.errors = ReportData.Errors;

                summaryinfo.FooterBitmap = NGVendor.VendorInfo.GetImage("PrintFooterLogo");
                // NGPrint holds margins as fractions and the report object holds them as whole
                // hundredths; for example 0.75 becomes 75, and 0.625 becomes 62 because the int
                // cast truncates 62.5.
                StagingReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                StagingReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                StagingReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                StagingReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                // Orientation is forced to 1 for rendering here whatever PrintObject.Landscape
                // says; PrintStagingReport later copies the dialog's choice back.
                StagingReportObj.PageOrientation = 1;
                // Report data and summary must be set before GenerateFixedDocumentReport, which
                // renders whatever the report object holds at that moment.
                StagingReportObj.SetStagingReportInfo(stagingreportinfo);
                StagingReportObj.SetSummaryInfo(summaryinfo);

                StagingReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;
                // Clearing the document first means a failure in GenerateFixedDocumentReport
                // leaves PrintObject with no document rather than the previous one.
                PrintObject.Document = null;
                PrintObject.Document = StagingReportObj.GenerateFixedDocumentReport();
            }
            catch (Exception ex)
            {
                // The full exception text goes to the reporter log and the caller only sees false.
                NGReporter.ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Prepares PrintObject and the staging report object for the print dialog: paper names,
        /// orientation, margins and page size index from user preferences, the logo, and whether
        /// CSV output carries a title row.
        /// </summary>
        public bool InitializeStagingReportPrintDialog(ref NGPrint PrintObject)
        {
            try
            {

                // Runs before any other setting is applied, so the orientation, logo and CSV flag
                // set below are not overwritten by it.
                StagingReportObj.InitStagingReport();
                StagingReportObj.PageOrientation = 1;

                // Each paper entry's display name is appended to PageSizeList in the dictionary's
                // enumeration order; PageSizeListIndex below is a position in that list. The list
                // is not cleared here.
                IEnumerator enumer = StagingReportObj.GetPaperSizeList().GetEnumerator();
                while (enumer.MoveNext())
                {
                    KeyValuePair<string, NGReporter.PaperType> paper = (KeyValuePair<string, NGReporter.PaperType>)enumer.Current;
                    PrintObject.PageSizeList.Add(paper.Value.PaperName);

                }
                // Orientation was set to 1 just above, so this sets Landscape to true.
                if (StagingReportObj.PageOrientation == 1)
                {
                    PrintObject.Landscape = true;
                }
                else
                {
                    PrintObject.Landscape = false;
                }


                // 100 is the fallback for each margin when its preference is missing or not a
                // number, giving 1.0 on NGPrint after the division.
                double leftMargin = 100, rightMargin = 100,
                    topMargin = 100, bottomMargin = 100;

                // TryParse sets the out value to 0 when it fails, including for a null preference,
                // so the fallback has to be assigned again after a failure. Parsing uses the
                // current culture.
                if (!double.TryParse(GetManager().Resources.PreferenceGet("100103"), out leftMargin))
                    leftMargin = 100;
                // Preferences store margins in hundredths; for example a stored "75" becomes 0.75
                // here and 75 again when copied back to the report object.
                PrintObject.LeftMargin = leftMargin / 100;

                if (!double.TryParse(GetManager().Resources.PreferenceGet("100104"), out rightMargin))
                    rightMargin = 100;
                PrintObject.RightMargin = rightMargin / 100;

                if (!double.TryParse(GetManager().Resources.PreferenceGet("100101"), out topMargin))
                    topMargin = 100;
                PrintObject.TopMargin = topMargin / 100;

                if (!double.TryParse(GetManager().Resources.PreferenceGet("100102"), out bottomMargin))
                    bottomMargin = 100;
                PrintObject.BottomMargin = bottomMargin / 100;

                // byte.TryParse leaves 0 on failure, so a missing, negative, non-numeric or
                // over-255 value such as "300" selects the first paper entry; "3" selects the
                // fourth.
                byte pageSizeIndex = 0;
                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out pageSizeIndex);
                PrintObject.PageSizeListIndex = pageSizeIndex;
                // The resource info is fetched, given the print logo, and handed back with
                // setResourceInfo at the end, after the CSV flag is set.
                NGReporter.ResourceInfo sri = StagingReportObj.GetResourceInfo();
                sri.LogoBitmap = NGVendor.VendorInfo.GetImage("PrintLogo");
                bool showCSVTitle = true;
                // bool.TryParse accepts only "true" or "false", ignoring case and surrounding
                // whitespace; anything else, such as "1" or "yes", fails and sets false, which is
                // why true is restored.
                if (!bool.TryParse(GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/show-csv-title"), out showCSVTitle))
                {
                    showCSVTitle = true; // If not found or could not be parsed assume default value of true
                }
                StagingReportObj.CSVTitleRowVisable = showCSVTitle;
                StagingReportObj.setResourceInfo(sri);

            }
            catch (Exception ex)
            {
                NGReporter.ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies the dialog's final layout onto the staging report object and prints it. With a
        /// null PrintObject the report prints with whatever layout it already holds. Exceptions are
        /// not caught here.
        /// </summary>
        public void PrintStagingReport(ref NGPrint PrintObject)
        {
            if (PrintObject != null)
            {
                // Landscape maps to orientation 1 and portrait to 0, the same values the
                // Initialize and Refresh methods use.
                StagingReportObj.PageOrientation = PrintObject.Landscape ? 1 : 0;
                // Same fraction-to-hundredths truncation as in the Refresh method: 0.755 becomes
                // 75.
                StagingReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                StagingReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                StagingReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                StagingReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                StagingReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;
            }

            // Runs even when PrintObject is null.
            StagingReportObj.PrintReport();

        }

        /// <summary>
        /// Saves the staging report as CSV when the name ends in ".csv" in any letter case, such as
        /// "Report.CSV"; any other name, including one with no extension, is saved as RTF. A null
        /// name throws inside the try and returns false.
        /// </summary>
        public bool SaveStagingReport(string fileName)
        {
            try
            {
                // ToLower makes the extension test case-insensitive; only the final four
                // characters are checked, so "report.csv.bak" is saved as RTF.
                if (fileName.ToLower().EndsWith(".csv"))
                {
                    StagingReportObj.SaveCSVReport(fileName);
                }
                else
                {
                    StagingReportObj.SaveRTFReport(fileName);
                }
            }
            catch (Exception ex)
            {
                NGReporter.ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes CSV regardless of the file name's extension, and returns false after logging if
        /// the save throws.
        /// </summary>
        public bool SaveCSVStagingReport(string fileName)
        {
            try
            {
                StagingReportObj.SaveCSVReport(fileName);
            }
            catch (Exception ex)
            {
                NGReporter.ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same row building as RefreshStagingReportPrintDialog but for the general scanner-list
        /// report. The host column is blank for every scanner, no timestamp is copied, no session
        /// fields are copied, and the caller's Filter is passed through.
        /// </summary>
        public bool RefreshStagingScannerListReportPrintDialog(ReportConfigData ReportData, ref NGPrint PrintObject)
        {
            try
            {

                // The info object belongs to StagingScannerListReportObj and is cleared and
                // refilled on every call, so rows never accumulate across refreshes.
                NGReporter.StagingReportInfo stagingreportinfo = StagingScannerListReportObj.GetStagingReportInfo();
                NGReporter.SummaryReportInfo summaryinfo = new NGReporter.SummaryReportInfo();

                summaryinfo.FilePrintDate = DateTime.Now.ToString("d", DateTimeFormatInfo.CurrentInfo) +
                            " " + DateTime.Now.ToString("t", DateTimeFormatInfo.CurrentInfo);
                stagingreportinfo.StagingScannerList.Clear();
                for (int i = 0; i < ReportData.ReportScanItem.Count; i++)
                {
                    NGReporter.ScannerStagingInfo scannerstagingitem = new NGReporter.ScannerStagingInfo();
                    // SPCI rows get empty family, host, serial and model, the same as in the full
                    // staging report.
                    if (ReportData.ReportScanItem[i] is SPCIScanner)
                    {
                        SPCIScanner spcitem = (SPCIScanner)ReportData.ReportScanItem[i];
                        scannerstagingitem.scannerFamily = "";
                        scannerstagingitem.HostName = "";
                        scannerstagingitem.serialNumber = "";
                        scannerstagingitem.modelNumber = "";
                        scannerstagingitem.DateofManufacture = spcitem.DateOfManufacture;
                        scannerstagingitem.DateofEProg = spcitem.DateofEProgramming;
                        scannerstagingitem.FirmwareVersion = spcitem.Firmware;
                        scannerstagingitem.ConfigFileName = spcitem.ConfigName;
                        scannerstagingitem.ConfigFileVersion = spcitem.ConfigFileVersion;
                        scannerstagingitem.Activity = spcitem.Activity;
                        scannerstagingitem.Status = spcitem.Status;
                        stagingreportinfo.StagingScannerList.Add(scannerstagingitem);
                    }
                    else
                    {
                        // Non-SPCI items must be RSMScanner; any other type throws and the method
                        // returns false, leaving any rows already added in the list.
                        RSMScanner rsmitem = (RSMScanner)ReportData.ReportScanItem[i];
                        scannerstagingitem.scannerFamily = rsmitem.PlugIn.Family.ToString();
                        // Unlike the full staging report, the host column is empty here even when
                        // the scanner has an address.
                        scannerstagingitem.HostName = "";
                        scannerstagingitem.serialNumber = rsmitem.SerialNumber;
                        scannerstagingitem.modelNumber = rsmitem.Model;
                        scannerstagingitem.DateofManufacture = rsmitem.DateOfManufacture;
                        scannerstagingitem.DateofEProg = rsmitem.DateofEProgramming;
                        scannerstagingitem.FirmwareVersion = rsmitem.Firmware;
                        scannerstagingitem.ConfigFileName = rsmitem.ConfigName;
                        scannerstagingitem.ConfigFileVersion = rsmitem.ConfigFileVersion;
                        scannerstagingitem.Activity = rsmitem.Activity;
                        scannerstagingitem.Status = rsmitem.Status;
                        stagingreportinfo.StagingScannerList.Add(scannerstagingitem);
                    }

                }


                
                // Total again comes from ReportData.ScannerTotal rather than from the number of
                // rows built.
                stagingreportinfo.scannerCnt = ReportData.ScannerTotal;
                // Margins are converted from NGPrint fractions to whole hundredths with
                // truncation, as in the full staging report.
                StagingScannerListReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                StagingScannerListReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                StagingScannerListReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                StagingScannerListReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                StagingScannerListReportObj.PageOrientation = 1;
                summaryinfo.FooterBitmap = NGVendor.VendorInfo.GetImage("PrintFooterLogo");
                // The filter travels with the report data so it is set before SetStagingReportInfo
                // hands the info object over.
                stagingreportinfo.Filter = ReportData.Filter;
                StagingScannerListReportObj.SetStagingReportInfo(stagingreportinfo);
                StagingScannerListReportObj.SetSummaryInfo(summaryinfo);

                StagingScannerListReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;
                // Nulling first leaves PrintObject without a stale document if rendering throws.
                PrintObject.Document = null;
                PrintObject.Document = StagingScannerListReportObj.GenerateFixedDocumentReport();
            }
            catch (Exception ex)
            {
                NGReporter.ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }

            return true;

        }

        /// <summary>
        /// Online-list version of the scanner-list refresh, writing into
        /// StagingOnlineScannerListReportObj. It does not set IsOnlineList, so it relies on
        /// InitializeOnlineStagingScannerListReportPrintDialog having set it to true.
        /// </summary>
        public bool RefreshOnlineStagingScannerListReportPrintDialog(ReportConfigData ReportData, ref NGPrint PrintObject)
        {
            try
            {

                // Cleared and refilled on every call so earlier rows do not remain.
                NGReporter.StagingReportInfo stagingreportinfo = StagingOnlineScannerListReportObj.GetStagingReportInfo();
                NGReporter.SummaryReportInfo summaryinfo = new NGReporter.SummaryReportInfo();

                summaryinfo.FilePrintDate = DateTime.Now.ToString("d", DateTimeFormatInfo.CurrentInfo) +
                            " " + DateTime.Now.ToString("t", DateTimeFormatInfo.CurrentInfo);
                stagingreportinfo.StagingScannerList.Clear();
                for (int i = 0; i < ReportData.ReportScanItem.Count; i++)
                {
                    NGReporter.ScannerStagingInfo scannerstagingitem = new NGReporter.ScannerStagingInfo();
                    if (ReportData.ReportScanItem[i] is SPCIScanner)
                    {
                        SPCIScanner spcitem = (SPCIScanner)ReportData.ReportScanItem[i];
                        scannerstagingitem.scannerFamily = "";
                        scannerstagingitem.HostName = "";
                        scannerstagingitem.serialNumber = "";
                        scannerstagingitem.modelNumber = "";
                        scannerstagingitem.DateofManufacture = spcitem.DateOfManufacture;
                        scannerstagingitem.DateofEProg = spcitem.DateofEProgramming;
                        scannerstagingitem.FirmwareVersion = spcitem.Firmware;
                        scannerstagingitem.ConfigFileName = spcitem.ConfigName;
                        scannerstagingitem.ConfigFileVersion = spcitem.ConfigFileVersion;
                        scannerstagingitem.Activity = spcitem.Activity;
                        scannerstagingitem.Status = spcitem.Status;
                        stagingreportinfo.StagingScannerList.Add(scannerstagingitem);
                    }
                    else
                    {
                        // Any scan item that is neither SPCIScanner nor RSMScanner fails this cast
                        // and makes the method return false.
                        RSMScanner rsmitem = (RSMScanner)ReportData.ReportScanItem[i];
                        scannerstagingitem.scannerFamily = rsmitem.PlugIn.Family.ToString();
                        scannerstagingitem.HostName = "";
                        scannerstagingitem.serialNumber = rsmitem.SerialNumber;
                        scannerstagingitem.modelNumber = rsmitem.Model;
                        scannerstagingitem.DateofManufacture = rsmitem.DateOfManufacture;
                        scannerstagingitem.DateofEProg = rsmitem.DateofEProgramming;
                        scannerstagingitem.FirmwareVersion = rsmitem.Firmware;
                        scannerstagingitem.ConfigFileName = rsmitem.ConfigName;
                        scannerstagingitem.ConfigFileVersion = rsmitem.ConfigFileVersion;
                        scannerstagingitem.Activity = rsmitem.Activity;
                        scannerstagingitem.Status = rsmitem.Status;
                        stagingreportinfo.StagingScannerList.Add(scannerstagingitem);
                    }

                }



                // Total is taken from ReportData.ScannerTotal, not counted from the rows.
                stagingreportinfo.scannerCnt = ReportData.ScannerTotal;
                StagingOnlineScannerListReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                StagingOnlineScannerListReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                StagingOnlineScannerListReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                StagingOnlineScannerListReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                StagingOnlineScannerListReportObj.PageOrientation = 1;
                summaryinfo.FooterBitmap = NGVendor.VendorInfo.GetImage("PrintFooterLogo");
                // The caller's filter is stored on the report data before SetStagingReportInfo, as
                // in the other list reports.
                stagingreportinfo.Filter = ReportData.Filter;
                StagingOnlineScannerListReportObj.SetStagingReportInfo(stagingreportinfo);
                StagingOnlineScannerListReportObj.SetSummaryInfo(summaryinfo);

                StagingOnlineScannerListReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;
                // Cleared before rendering so a failed render does not leave the previous document
                // in place.
                PrintObject.Document = null;
                PrintObject.Document = StagingOnlineScannerListReportObj.GenerateFixedDocumentReport();
            }
            catch (Exception ex)
            {
                NGReporter.ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }

            return true;

        }

        /// <summary>
        /// Offline-list version of the scanner-list refresh, writing into
        /// StagingOfflineScannerListReportObj. It marks the report as offline before reading its
        /// info so the refresh does not depend on Initialize having run.
        /// </summary>
        public bool RefreshOfflineStagingScannerListReportPrintDialog(ReportConfigData ReportData, ref NGPrint PrintObject)
        {
            try
            {
                // Set on every offline entry point (initialize, refresh, print and save) so each
                // one works on the offline list whatever state the shared report object was left
                // in.
                StagingOfflineScannerListReportObj.IsOnlineList = false;
                NGReporter.StagingReportInfo stagingreportinfo = StagingOfflineScannerListReportObj.GetStagingReportInfo();
                NGReporter.SummaryReportInfo summaryinfo = new NGReporter.SummaryReportInfo();

                summaryinfo.FilePrintDate = DateTime.Now.ToString("d", DateTimeFormatInfo.CurrentInfo) +
                            " " + DateTime.Now.ToString("t", DateTimeFormatInfo.CurrentInfo);
                stagingreportinfo.StagingScannerList.Clear();
                for (int i = 0; i < ReportData.ReportScanItem.Count; i++)
                {
                    NGReporter.ScannerStagingInfo scannerstagingitem = new NGReporter.ScannerStagingInfo();
                    if (ReportData.ReportScanItem[i] is SPCIScanner)
                    {
                        SPCIScanner spcitem = (SPCIScanner)ReportData.ReportScanItem[i];
                        scannerstagingitem.scannerFamily = "";
                        scannerstagingitem.HostName = "";
                        scannerstagingitem.serialNumber = "";
                        scannerstagingitem.modelNumber = "";
                        scannerstagingitem.DateofManufacture = spcitem.DateOfManufacture;
                        scannerstagingitem.DateofEProg = spcitem.DateofEProgramming;
                        scannerstagingitem.FirmwareVersion = spcitem.Firmware;
                        scannerstagingitem.ConfigFileName = spcitem.ConfigName;
                        scannerstagingitem.ConfigFileVersion = spcitem.ConfigFileVersion;
                        scannerstagingitem.Activity = spcitem.Activity;
                        scannerstagingitem.Status = spcitem.Status;
                        stagingreportinfo.StagingScannerList.Add(scannerstagingitem);
                    }
                    else
                    {
                        // Non-SPCI items are cast to RSMScanner; any other type ends the refresh
                        // with false.
                        RSMScanner rsmitem = (RSMScanner)ReportData.ReportScanItem[i];
                        scannerstagingitem.scannerFamily = rsmitem.PlugIn.Family.ToString();
                        scannerstagingitem.HostName = "";
                        scannerstagingitem.serialNumber = rsmitem.SerialNumber;
                        scannerstagingitem.modelNumber = rsmitem.Model;
                        scannerstagingitem.DateofManufacture = rsmitem.DateOfManufacture;
                        scannerstagingitem.DateofEProg = rsmitem.DateofEProgramming;
                        scannerstagingitem.FirmwareVersion = rsmitem.Firmware;
                        scannerstagingitem.ConfigFileName = rsmitem.ConfigName;
                        scannerstagingitem.ConfigFileVersion = rsmitem.ConfigFileVersion;
                        scannerstagingitem.Activity = rsmitem.Activity;
                        scannerstagingitem.Status = rsmitem.Status;
                        stagingreportinfo.StagingScannerList.Add(scannerstagingitem);
                    }

                }



                // Uses ReportData.ScannerTotal for the count, as the other refreshes do.
                stagingreportinfo.scannerCnt = ReportData.ScannerTotal;
                StagingOfflineScannerListReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                StagingOfflineScannerListReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                StagingOfflineScannerListReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                StagingOfflineScannerListReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                StagingOfflineScannerListReportObj.PageOrientation = 1;
                summaryinfo.FooterBitmap = NGVendor.VendorInfo.GetImage("PrintFooterLogo");
                // Filter is set before the info object is handed to the report.
                stagingreportinfo.Filter = ReportData.Filter;
                StagingOfflineScannerListReportObj.SetStagingReportInfo(stagingreportinfo);
                StagingOfflineScannerListReportObj.SetSummaryInfo(summaryinfo);

                StagingOfflineScannerListReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;
                // A failed render leaves PrintObject.Document null instead of the previous offline
                // document.
                PrintObject.Document = null;
                PrintObject.Document = StagingOfflineScannerListReportObj.GenerateFixedDocumentReport();
            }
            catch (Exception ex)
            {
                NGReporter.ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }

            return true;

        }



        /// <summary>
        /// Prepares PrintObject and the general scanner-list report for the print dialog, reading
        /// the same margin, page size and CSV title preferences as the staging report. Returns
        /// false after logging if any step throws.
        /// </summary>
        public bool InitializeStagingScannerListReportPrintDialog(ref NGPrint PrintObject)
        {
            try
            {

                // The resource info is fetched before InitScannerListReport runs, then given the
                // logo and passed back with SetResourceInfo at the end.
                NGReporter.ResourceInfo sri = StagingScannerListReportObj.GetResourceInfo();
                StagingScannerListReportObj.InitScannerListReport();
                // Orientation is set to 1 just before it is tested, so PrintObject.Landscape ends
                // up true.
                StagingScannerListReportObj.PageOrientation = 1;


                if (StagingScannerListReportObj.PageOrientation == 0)
                {
                    PrintObject.Landscape = false;
                }
                else
                {
                    PrintObject.Landscape = true;
                }

                // Paper names are read from StagingReportObj's paper size list, not from this
                // report object, and appended to PageSizeList without clearing it first.
                IEnumerator enumer = StagingReportObj.GetPaperSizeList().GetEnumerator();
                while (enumer.MoveNext())
                {
                    KeyValuePair<string, NGReporter.PaperType> paper = (KeyValuePair<string, NGReporter.PaperType>)enumer.Current;
                    PrintObject.PageSizeList.Add(paper.Value.PaperName);

                }

                
                // 100 is the fallback for each margin, which becomes 1.0 on NGPrint after dividing
                // by 100.
                double leftMargin = 100, rightMargin = 100, topMargin = 100,
                    bottomMargin = 100;

                // A failed parse sets the value to 0, so the fallback must be written again; a
                // stored "50" becomes 0.5 on NGPrint.
                if (!double.TryParse(GetManager().Resources.PreferenceGet("100103"), out leftMargin))
                    leftMargin = 100;
                PrintObject.LeftMargin = leftMargin / 100;

                if (!double.TryParse(GetManager().Resources.PreferenceGet("100104"), out rightMargin))
                    rightMargin = 100;
                PrintObject.RightMargin = rightMargin / 100;

                if (!double.TryParse(GetManager().Resources.PreferenceGet("100101"), out topMargin))
                    topMargin = 100;
                PrintObject.TopMargin = topMargin / 100;

                if (!double.TryParse(GetManager().Resources.PreferenceGet("100102"), out bottomMargin))
                    bottomMargin = 100;
                PrintObject.BottomMargin = bottomMargin / 100;


                byte pageSizeIndex = 0;
                // Missing, non-numeric, negative or over-255 values leave 0, selecting the first
                // paper name.
                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out pageSizeIndex);
                PrintObject.PageSizeListIndex = pageSizeIndex;

                sri.LogoBitmap = NGVendor.VendorInfo.GetImage("PrintLogo");
                bool showCSVTitle = true;
                // Only "true" or "false" in any letter case parse; anything else falls back to
                // showing the CSV title row.
                if (!bool.TryParse(GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/show-csv-title"), out showCSVTitle))
                {
                    showCSVTitle = true; // If not found or could not be parsed assume default value of true
                }
                StagingScannerListReportObj.CSVTitleRowVisable = showCSVTitle;
                StagingScannerListReportObj.SetResourceInfo(sri);

            }
            catch (Exception ex)
            {
                NGReporter.ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Offline-list version of the scanner-list initialization, identical apart from marking
        /// the report as offline before anything else.
        /// </summary>
        public bool InitializeOfflineStagingScannerListReportPrintDialog(ref NGPrint PrintObject)
        {
            try
            {
                // Set before InitScannerListReport so initialization runs with the report already
                // marked offline.
                StagingOfflineScannerListReportObj.IsOnlineList = false;
                NGReporter.ResourceInfo sri = StagingOfflineScannerListReportObj.GetResourceInfo();
                StagingOfflineScannerListReportObj.InitScannerListReport();
                StagingOfflineScannerListReportObj.PageOrientation = 1;


                if (StagingOfflineScannerListReportObj.PageOrientation == 0)
                {
                    PrintObject.Landscape = false;
                }
                else
                {
                    PrintObject.Landscape = true;
                }

                // Paper names come from the staging report's list, so all three scanner-list
                // dialogs offer the same paper entries as the staging report.
                IEnumerator enumer = StagingReportObj.GetPaperSizeList().GetEnumerator();
                while (enumer.MoveNext())
                {
                    KeyValuePair<string, NGReporter.PaperType> paper = (KeyValuePair<string, NGReporter.PaperType>)enumer.Current;
                    PrintObject.PageSizeList.Add(paper.Value.PaperName);

                }


                double leftMargin = 100, rightMargin = 100, topMargin = 100,
                    bottomMargin = 100;

                // Same parse-then-fallback pattern: a failed parse sets 0, so 100 is assigned
                // again, giving a margin of 1.0 on NGPrint.
                if (!double.TryParse(GetManager().Resources.PreferenceGet("100103"), out leftMargin))
                    leftMargin = 100;
                PrintObject.LeftMargin = leftMargin / 100;

                if (!double.TryParse(GetManager().Resources.PreferenceGet("100104"), out rightMargin))
                    rightMargin = 100;
                PrintObject.RightMargin = rightMargin / 100;

                if (!double.TryParse(GetManager().Resources.PreferenceGet("100101"), out topMargin))
                    topMargin = 100;
                PrintObject.TopMargin = topMargin / 100;

                if (!double.TryParse(GetManager().Resources.PreferenceGet("100102"), out bottomMargin))
                    bottomMargin = 100;
                PrintObject.BottomMargin = bottomMargin / 100;


                byte pageSizeIndex = 0;
                // Values that do not fit a byte leave index 0.
                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out pageSizeIndex);
                PrintObject.PageSizeListIndex = pageSizeIndex;

                sri.LogoBitmap = NGVendor.VendorInfo.GetImage("PrintLogo");
                bool showCSVTitle = true;
                // Unparsable or missing settings fall back to true, as in the other initializers.
                if (!bool.TryParse(GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/show-csv-title"), out showCSVTitle))
                {
                    showCSVTitle = true; // If not found or could not be parsed assume default value of true
                }
                StagingOfflineScannerListReportObj.CSVTitleRowVisable = showCSVTitle;
                StagingOfflineScannerListReportObj.SetResourceInfo(sri);

            }
            catch (Exception ex)
            {
                NGReporter.ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Online-list version of the scanner-list initialization; it is the only method here that
        /// marks its report as online, and RefreshOnlineStagingScannerListReportPrintDialog relies
        /// on that.
        /// </summary>
        public bool InitializeOnlineStagingScannerListReportPrintDialog(ref NGPrint PrintObject)
        {
            try
            {
                // Set before InitScannerListReport so initialization sees the online flag.
                StagingOnlineScannerListReportObj.IsOnlineList = true;
                NGReporter.ResourceInfo sri = StagingOnlineScannerListReportObj.GetResourceInfo();
                StagingOnlineScannerListReportObj.InitScannerListReport();
                StagingOnlineScannerListReportObj.PageOrientation = 1;


                if (StagingOnlineScannerListReportObj.PageOrientation == 0)
                {
                    PrintObject.Landscape = false;
                }
                else
                {
                    PrintObject.Landscape = true;
                }

                // Paper names are taken from the staging report's list and appended to whatever
                // PageSizeList already holds.
                IEnumerator enumer = StagingReportObj.GetPaperSizeList().GetEnumerator();
                while (enumer.MoveNext())
                {
                    KeyValuePair<string, NGReporter.PaperType> paper = (KeyValuePair<string, NGReporter.PaperType>)enumer.Current;
                    PrintObject.PageSizeList.Add(paper.Value.PaperName);

                }


                double leftMargin = 100, rightMargin = 100, topMargin = 100,
                    bottomMargin = 100;

                // A failed parse sets 0, so 100 is restored, giving 1.0 on NGPrint.
                if (!double.TryParse(GetManager().Resources.PreferenceGet("100103"), out leftMargin))
                    leftMargin = 100;
                PrintObject.LeftMargin = leftMargin / 100;

                if (!double.TryParse(GetManager().Resources.PreferenceGet("100104"), out rightMargin))
                    rightMargin = 100;
                PrintObject.RightMargin = rightMargin / 100;

                if (!double.TryParse(GetManager().Resources.PreferenceGet("100101"), out topMargin))
                    topMargin = 100;
                PrintObject.TopMargin = topMargin / 100;

                if (!double.TryParse(GetManager().Resources.PreferenceGet("100102"), out bottomMargin))
                    bottomMargin = 100;
                PrintObject.BottomMargin = bottomMargin / 100;


                byte pageSizeIndex = 0;
                // A failed parse leaves 0, selecting the first paper entry.
                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out pageSizeIndex);
                PrintObject.PageSizeListIndex = pageSizeIndex;

                sri.LogoBitmap = NGVendor.VendorInfo.GetImage("PrintLogo");
                bool showCSVTitle = true;
                // Any value other than "true" or "false", ignoring case, keeps the CSV title row
                // visible.
                if (!bool.TryParse(GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/show-csv-title"), out showCSVTitle))
                {
                    showCSVTitle = true; // If not found or could not be parsed assume default value of true
                }
                StagingOnlineScannerListReportObj.CSVTitleRowVisable = showCSVTitle;
                StagingOnlineScannerListReportObj.SetResourceInfo(sri);

            }
            catch (Exception ex)
            {
                NGReporter.ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Prints the general scanner-list report using the dialog's final layout; with a null
        /// PrintObject it prints with the report's current settings. Exceptions propagate to the
        /// caller.
        /// </summary>
        public void PrintStagingScannerListReport(ref NGPrint PrintObject)
        {
            if (PrintObject != null)
            {
                // Landscape becomes orientation 1 and portrait 0, replacing the 1 forced during
                // refresh.
                StagingScannerListReportObj.PageOrientation = PrintObject.Landscape ? 1 : 0;
                // Fractions are turned back into whole hundredths with truncation; 0.5 becomes 50.
                StagingScannerListReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                StagingScannerListReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                StagingScannerListReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                StagingScannerListReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                StagingScannerListReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;
            }

            StagingScannerListReportObj.PrintReport();

        }

        /// <summary>
        /// Prints the online scanner-list report with the dialog's layout. It does not set
        /// IsOnlineList, so the flag keeps whatever value initialization gave it.
        /// </summary>
        public void PrintOnlineStagingScannerListReport(ref NGPrint PrintObject)
        {
            if (PrintObject != null)
            {
                // The dialog's landscape choice maps to orientation 1 and portrait to 0.
                StagingOnlineScannerListReportObj.PageOrientation = PrintObject.Landscape ? 1 : 0;
                StagingOnlineScannerListReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                StagingOnlineScannerListReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                StagingOnlineScannerListReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                StagingOnlineScannerListReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                StagingOnlineScannerListReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;
            }

            StagingOnlineScannerListReportObj.PrintReport();

        }

        /// <summary>
        /// Prints the offline scanner-list report, marking it offline before copying the layout so
        /// printing does not depend on earlier calls having set the flag.
        /// </summary>
        public void PrintOfflineStagingScannerListReport(ref NGPrint PrintObject)
        {
            StagingOfflineScannerListReportObj.IsOnlineList = false;
            if (PrintObject != null)
            {
                // Landscape maps to 1 and portrait to 0; margins are converted to truncated
                // hundredths below.
                StagingOfflineScannerListReportObj.PageOrientation = PrintObject.Landscape ? 1 : 0;
                StagingOfflineScannerListReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                StagingOfflineScannerListReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                StagingOfflineScannerListReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                StagingOfflineScannerListReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                StagingOfflineScannerListReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;
            }

            // Runs whether or not PrintObject was supplied.
            StagingOfflineScannerListReportObj.PrintReport();

        }

        /// <summary>
        /// Saves the general scanner-list report as CSV when the name ends in ".csv" in any letter
        /// case and as RTF otherwise; a save failure or null name is logged and returns false.
        /// </summary>
        public bool SaveStagingScannerListReport(string fileName)
        {
            try
            {
                if (fileName.ToLower().EndsWith(".csv"))
                {
                    StagingScannerListReportObj.SaveCSVReport(fileName);
                }
                else
                {
                    StagingScannerListReportObj.SaveRTFReport(fileName);
                }
            }
            catch (Exception ex)
            {
                NGReporter.ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Saves the online scanner-list report, choosing CSV or RTF by a case-insensitive ".csv"
        /// ending; errors are logged and return false.
        /// </summary>
        public bool SaveOnlineStagingScannerListReport(string fileName)
        {
            try
            {
                if (fileName.ToLower().EndsWith(".csv"))
                {
                    StagingOnlineScannerListReportObj.SaveCSVReport(fileName);
                }
                else
                {
                    StagingOnlineScannerListReportObj.SaveRTFReport(fileName);
                }
            }
            catch (Exception ex)
            {
                NGReporter.ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Saves the offline scanner-list report; CSV output goes through the offline-specific CSV
        /// writer while RTF uses the same call as the other lists.
        /// </summary>
        public bool SaveOfflineStagingScannerListReport(string fileName)
        {
            // Set outside the try, before the format choice, so both the CSV and RTF paths run
            // with the report marked offline.
            StagingOfflineScannerListReportObj.IsOnlineList = false;
            try
            {
                if (fileName.ToLower().EndsWith(".csv"))
                {
                    // Only the offline list uses SaveOfflineCSVReport; the other reports call
                    // SaveCSVReport.
                    StagingOfflineScannerListReportObj.SaveOfflineCSVReport(fileName);
                }
                else
                {
                    StagingOfflineScannerListReportObj.SaveRTFReport(fileName);
                }
            }
            catch (Exception ex)
            {
                NGReporter.ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }
            return true;
        }



        #endregion
    }

}
