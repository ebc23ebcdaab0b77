/*
 * Prepares and outputs three printable reports for a scanner configuration: a barcode report, a
 * summary report and an SMS report. Each report lives in a report object shared by this partial
 * class (BarcodeReportObj, SummaryReportObj, SMSReportObj). The Initialize methods copy page size,
 * orientation, margins and report options into an NGPrint object and into the report object; the
 * values come from the scanner's config options, application settings or preferences. The Refresh
 * methods push the user's NGPrint choices back and regenerate the preview document, while the
 * Print and Save methods apply the layout and output the report. Refresh, print and save work on
 * whatever state the matching Initialize call left in the shared report object. Margins travel as
 * hundredths: option values are divided by 100 into NGPrint, then multiplied by 100 and truncated
 * to int for the report objects.
 */
using System;
using System.Collections.Generic;
using NGReporter;
using System.IO;
using NGVendor;
using System.Windows.Documents;
using System.Windows;
using NGSolutionGlobals;
using System.Xml.XPath;
using NGApplicationManager.Properties;

namespace NGApplicationManager
{
    public partial class ApplicationManager : ISFDApplicationManagerHelper, IScannerDataProvider
    {
        #region Print settings and functions
        /// <summary>
        /// Fills PrintObject and BarcodeReportObj for the barcode report. The sources are the
        /// scanner's supported programming barcode types, its ConfigOptionsDictionary entries and
        /// reporter settings from the application resource. Returns false after logging if any step
        /// in the main block throws, for example a missing config option key. PrintObject may then
        /// be partly filled, because its lists are appended to as the method goes.
        /// </summary>
        public bool InitializePrintDialog(Scanner ScannerObj, ref NGPrint PrintObject, bool IsSaveImage)
        {
            // This block is kept separate so that a failure while reading the logging flag or
            // loading the Synapse metadata is only logged and the dialog setup still continues. A
            // throw while reading the logging flag also skips the Synapse load, since both are in
            // the same try.
            try
            {
                bool bLogging = false;
                // ReporterUtil.LoggingEnabled is only changed when the setting parses as a
                // boolean; otherwise it keeps its current value.
                if (bool.TryParse(GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/logging"), out bLogging))
                {
                    ReporterUtil.LoggingEnabled = bLogging;
                }

                // Loads the Synapse buffer metadata from the resource folder into the shared
                // ParamBarcodes state, with the version fixed to "1.0".
                ParamBarcodes.SynapseBufferData = new NGSynapseCodec.SynapseCodec(Paths.ResourceFilePath + @"\Synapse\SynapseBufferMeta.xml").MetaObject;
                ParamBarcodes.SynapseMetaFileVersion = "1.0";
            }
            catch (Exception ex)
            {
                ReporterUtil.LogError("Synapse Load Error", ex);               
            }

            try
            {
                // Hex buffers are refreshed from the scanner before the report object is reset, so
                // later report data reflects the current scanner state.
                GetManager().RefreshScannerHexBuffers(ScannerObj);
                ApplicationResource _AppResource = GetManager()._AppResource;

                // InitBarcodeReport resets the report object, so it must run before the report
                // flags below are set and before GetResourceInfo is taken from it.
                BarcodeReportObj.InitBarcodeReport();
                //only for new SFD
                BarcodeReportObj.CableConnectionReport = PrintObject.CableBasicReport;
                BarcodeReportObj.ImageSettingsReport = PrintObject.ImageSettingsReport;

                //build resource info and assign to under reporting related dlls

                ResourceInfo ResourceObj = BarcodeReportObj.GetResourceInfo();

            

                // Set on the shared ParamBarcodes state every time this dialog is initialized.
                ParamBarcodes.LegacyScanner = true;

                //populate options to the print object
                List<string> SupportedBarcodeTypeList = new List<string>();

                // Keyed by BarcodeID for the limit lookups further down. A duplicate BarcodeID
                // makes Add throw, and the method then returns false.
                Dictionary<string, ProgrammingBarcodeType> SupportedBarcodesDictionary = new Dictionary<string, ProgrammingBarcodeType>();

                // Each supported type goes into both the ID list used for the Contains checks and
                // the dictionary used for per-type limits.
                foreach (ProgrammingBarcodeType Child in ScannerObj.SupportedProgrammingBarcodeTypes)
                {
                    SupportedBarcodeTypeList.Add(Child.BarcodeID);
                    SupportedBarcodesDictionary.Add(Child.BarcodeID, Child);
                }

                // Indexes 0 to 3 of this list are used as Code128, Code128 concatenated, PDF417
                // and DataMatrix. If the list has fewer entries, indexing throws and the method
                // returns false.
                List<String> BarcodeTypes = BarcodeReportObj.GetBarcodeTypes();
                PrintObject.BarcodeTypes = BarcodeTypes;
                //Code128
                PrintObject.BarcodeTypeListIndex = 0;
                bool ScannerBarcodeTypeFound = false;

                if (SupportedBarcodeTypeList.Contains("PBC-CODE128"))
                {
                    // Each supported type is appended in a fixed order, and BarcodeTypeListIndex
                    // is overwritten every time, so it ends on the last type added. For example, a
                    // scanner supporting Code128 and PDF417 gives the list [BarcodeTypes[0],
                    // BarcodeTypes[2]] with index 1. The indexes assume BarcodeTypeList starts
                    // empty.
                    PrintObject.BarcodeTypeList.Add(BarcodeTypes[0]);
                    PrintObject.BarcodeTypeListIndex = (byte)PrintObject.BarcodeTypeList.IndexOf(BarcodeTypes[0]);
                    ScannerBarcodeTypeFound = true;
                }
                //Code128 concatenated
                if (SupportedBarcodeTypeList.Contains("PBC-CODE128CONCAT"))
                {
                    PrintObject.BarcodeTypeList.Add(BarcodeTypes[1]);
                    PrintObject.BarcodeTypeListIndex = (byte)PrintObject.BarcodeTypeList.IndexOf(BarcodeTypes[1]);
                    ScannerBarcodeTypeFound = true;
                }
                //PDF417
                if (SupportedBarcodeTypeList.Contains("PBC-PDF417"))
                {
                    PrintObject.BarcodeTypeList.Add(BarcodeTypes[2]);
                    PrintObject.BarcodeTypeListIndex = (byte)PrintObject.BarcodeTypeList.IndexOf(BarcodeTypes[2]);
                    ScannerBarcodeTypeFound = true;
                }
                //DataMatrix
                if (SupportedBarcodeTypeList.Contains("PBC-DATAMATRIX"))
                {
                    PrintObject.BarcodeTypeList.Add(BarcodeTypes[3]);
                    PrintObject.BarcodeTypeListIndex = (byte)PrintObject.BarcodeTypeList.IndexOf(BarcodeTypes[3]);
                    ScannerBarcodeTypeFound = true;
                }

                // With no supported type matched, Code128 alone is offered, so the list is never
                // left empty.
                if (!ScannerBarcodeTypeFound)
                {
                    PrintObject.BarcodeTypeList.Add(BarcodeTypes[0]);

                    PrintObject.BarcodeTypeListIndex = (byte)PrintObject.BarcodeTypeList.IndexOf(BarcodeTypes[0]);
                }
                
                // Starts from the highest index just computed, so it is an upper bound for the
                // saved choice.
                byte BarcodeTypeListIndex = PrintObject.BarcodeTypeListIndex;
                // When saving an image, the saved choice is ignored and the last supported type
                // stays selected.
                if (!IsSaveImage)
                {
                    // byte.TryParse sets the value to 0 when parsing fails, so an unreadable saved
                    // value selects the first type. A saved value above the highest valid index is
                    // ignored. For example, with two types (max index 1), a saved "3" keeps index
                    // 1.
                    byte.TryParse(ScannerObj.ConfigOptionsDictionary["100300"].CurrentValue.Value, out BarcodeTypeListIndex);
                    if (BarcodeTypeListIndex <= PrintObject.BarcodeTypeListIndex)
                        PrintObject.BarcodeTypeListIndex = BarcodeTypeListIndex;
                }



                // Reset to -1 on every initialization.
                SavedMilSizeIndex = -1;

                // Each character limit below is the smaller of the scanner's MaxCharLength and the
                // reporter setting, with the coded default used when the setting is missing or not
                // numeric. For example, a DataMatrix MaxCharLength of 2000 with no setting gives
                // 1500, and a MaxCharLength of 900 gives 900.
                if (SupportedBarcodesDictionary.ContainsKey("PBC-DATAMATRIX"))
                {
                    int customerMaxDTMChars = 1500;
                    // The out variable is scoped to this if statement, so each block can reuse the
                    // name setting.
                    if (int.TryParse(_AppResource.GetSettingNode("/appconfig/settings/reporter/max-dtm-chars"), out int setting)) customerMaxDTMChars = setting;
                    int maxDTMchar = SupportedBarcodesDictionary["PBC-DATAMATRIX"].MaxCharLength;
                    if (maxDTMchar > customerMaxDTMChars)
                    {
                        BarcodeReportObj.MaxDataMatrixChars = customerMaxDTMChars;
                    }
                    else
                    {
                        BarcodeReportObj.MaxDataMatrixChars = maxDTMchar;
                    }                 
                }
                
                if (SupportedBarcodesDictionary.ContainsKey("PBC-PDF417"))             
                {
                    int customerMaxPDFChars = 1700;
                    if (int.TryParse(_AppResource.GetSettingNode("/appconfig/settings/reporter/max-pdf-chars"), out int setting)) customerMaxPDFChars = setting;
                    int maxPDFchar = SupportedBarcodesDictionary["PBC-PDF417"].MaxCharLength;

                    if (maxPDFchar > customerMaxPDFChars)
                    {
                        BarcodeReportObj.MaxPDFChars = customerMaxPDFChars;
                    }
                    else
                    {
                        BarcodeReportObj.MaxPDFChars = maxPDFchar;
                    }
                }
                
                if (SupportedBarcodesDictionary.ContainsKey("PBC-CODE128CONCAT"))                
                {                    
                    int customerMaxConcatChars = 20;
                    if (int.TryParse(_AppResource.GetSettingNode("/appconfig/settings/reporter/max-concat-chars"), out int setting)) customerMaxConcatChars = setting;
                    int maxConcatChar = SupportedBarcodesDictionary["PBC-CODE128CONCAT"].MaxCharLength;
                    if (maxConcatChar > customerMaxConcatChars)
                    {
                        BarcodeReportObj.Max1DConcatChars = customerMaxConcatChars;
                    }
                    else
                    {
                        BarcodeReportObj.Max1DConcatChars = maxConcatChar;
                    }
                }

                if (SupportedBarcodesDictionary.ContainsKey("PBC-CODE128"))
                {
                    // The value set here is replaced by the comparison below, which also caps it
                    // by the reporter setting.
                    BarcodeReportObj.Max1DChars = SupportedBarcodesDictionary["PBC-CODE128"].MaxCharLength;

                    int customerMax1DChars = 20;
                    if (int.TryParse(_AppResource.GetSettingNode("/appconfig/settings/reporter/max-1d-chars"), out int setting)) customerMax1DChars = setting;
                    int max1Dchar = SupportedBarcodesDictionary["PBC-CODE128"].MaxCharLength;

                    if (max1Dchar > customerMax1DChars)
                    {
                        BarcodeReportObj.Max1DChars = customerMax1DChars;
                    }
                    else
                    {
                        BarcodeReportObj.Max1DChars = max1Dchar;
                    }
                }

                // maxBarcodesPerPage bounds the per-page choices offered. plugInMaxBarcodesPerPage
                // is a class field and is reset to 20 on each call.
                int maxBarcodesPerPage = 6;
                plugInMaxBarcodesPerPage = 20;

                if (SupportedBarcodesDictionary.ContainsKey("PBC-CODE128"))
                {
                   
                    // Barcode height and default mil size come from the Code128 entry only.
                    // Without Code128 support, BarcodeReportObj keeps its earlier values for these
                    // and for the height and mil tables below.
                    BarcodeReportObj.BarcodeHeight = SupportedBarcodesDictionary["PBC-CODE128"].BarcodeHeight;

                    BarcodeReportObj.DefaultMilSize = SupportedBarcodesDictionary["PBC-CODE128"].MILSize;

                    if (SupportedBarcodesDictionary.ContainsKey("PBC-CODE128"))
                    {
                        // The scanner's MaxBarcodesPerPage becomes both the local bound and the
                        // class-level cap.
                        maxBarcodesPerPage = SupportedBarcodesDictionary["PBC-CODE128"].MaxBarcodesPerPage;
                        plugInMaxBarcodesPerPage = maxBarcodesPerPage;
                    }
                    else 
                        maxBarcodesPerPage = 20;
                    
                    // The local bound keeps 6 at this point; only the class-level cap is raised.
                    // The final limit then comes from whichever of the two is lower after
                    // GetMaxBarcodesPerPage.
                    if (plugInMaxBarcodesPerPage == 6) plugInMaxBarcodesPerPage = 12; //if its 6, then custom max barcodes is set to 12

                    

                    // Default maximum barcode heights, keyed by barcodes per page. The landscape
                    // set only covers 1, 2, 4 and 6 per page.
                    int customerMaxBarcodeHeight = 500;
                    int customerMaxBarcodeHeight2 = 500;
                    int customerMaxBarcodeHeight4 = 500;
                    int customerMaxBarcodeHeight6 = 500;
                    int customerMaxBarcodeHeight8 = 300;
                    int customerMaxBarcodeHeight10 = 300;
                    int customerMaxBarcodeHeight12 = 280;
                    int customerMaxBarcodeHeight14 = 280;
                    int customerMaxBarcodeHeight16 = 280;

                    int customerMaxBarcodeHeight1L = 500;
                    int customerMaxBarcodeHeight2L = 500;
                    int customerMaxBarcodeHeight4L = 500;
                    int customerMaxBarcodeHeight6L = 500;

                    // Default maximum mil sizes for portrait, for landscape, and for a single
                    // barcode in landscape.
                    int customerMaxBarcodeMil = 11;
                    int customerMaxBarcodeMilL = 11; //landscape
                    int customerMaxBarcode1LngMilL = 11; //landscape
                    int setting;

                    // Each setting replaces its default only when it parses as an int; a missing
                    // or non-numeric setting keeps the coded value.
                    if (int.TryParse(_AppResource.GetSettingNode("/appconfig/settings/reporter/max-1-barcode-height"), out setting)) customerMaxBarcodeHeight = setting;
                    if (int.TryParse(_AppResource.GetSettingNode("/appconfig/settings/reporter/max-2-barcode-height"), out setting)) customerMaxBarcodeHeight2 = setting;
                    if (int.TryParse(_AppResource.GetSettingNode("/appconfig/settings/reporter/max-4-barcode-height"), out setting)) customerMaxBarcodeHeight4 = setting;
                    if (int.TryParse(_AppResource.GetSettingNode("/appconfig/settings/reporter/max-6-barcode-height"), out setting)) customerMaxBarcodeHeight6 = setting;
                    if (int.TryParse(_AppResource.GetSettingNode("/appconfig/settings/reporter/max-8-barcode-height"), out setting)) customerMaxBarcodeHeight8 = setting;
                    if (int.TryParse(_AppResource.GetSettingNode("/appconfig/settings/reporter/max-10-barcode-height"), out setting)) customerMaxBarcodeHeight10 = setting;
                    if (int.TryParse(_AppResource.GetSettingNode("/appconfig/settings/reporter/max-12-barcode-height"), out setting)) customerMaxBarcodeHeight12 = setting;
                    if (int.TryParse(_AppResource.GetSettingNode("/appconfig/settings/reporter/max-14-barcode-height"), out setting)) customerMaxBarcodeHeight14 = setting;
                    if (int.TryParse(_AppResource.GetSettingNode("/appconfig/settings/reporter/max-16-barcode-height"), out setting)) customerMaxBarcodeHeight16 = setting;
                    
                    if (int.TryParse(_AppResource.GetSettingNode("/appconfig/settings/reporter/max-1-barcode-height-landscape"), out setting)) customerMaxBarcodeHeight1L = setting;
                    if (int.TryParse(_AppResource.GetSettingNode("/appconfig/settings/reporter/max-2-barcode-height-landscape"), out setting)) customerMaxBarcodeHeight2L = setting;
                    if (int.TryParse(_AppResource.GetSettingNode("/appconfig/settings/reporter/max-4-barcode-height-landscape"), out setting)) customerMaxBarcodeHeight4L = setting;
                    if (int.TryParse(_AppResource.GetSettingNode("/appconfig/settings/reporter/max-6-barcode-height-landscape"), out setting)) customerMaxBarcodeHeight6L = setting;


                    if (int.TryParse(_AppResource.GetSettingNode("/appconfig/settings/reporter/max-barcode-mil"), out setting)) customerMaxBarcodeMil = setting;
                    if (int.TryParse(_AppResource.GetSettingNode("/appconfig/settings/reporter/max-barcode-mil-landscape"), out setting)) customerMaxBarcodeMilL = setting;
                    if (int.TryParse(_AppResource.GetSettingNode("/appconfig/settings/reporter/max-1-barcode-mil-landscape"), out setting)) customerMaxBarcode1LngMilL = setting;

                    // Keys are the barcodes-per-page count as text, with an "L" suffix for
                    // landscape. The report object reads the limits by these keys.
                    Dictionary<string, int> maxBarcodeHeights = new Dictionary<string, int>();
                    maxBarcodeHeights.Add("1", customerMaxBarcodeHeight);
                    maxBarcodeHeights.Add("2", customerMaxBarcodeHeight2);
                    maxBarcodeHeights.Add("4", customerMaxBarcodeHeight4);
                    maxBarcodeHeights.Add("6", customerMaxBarcodeHeight6);
                    maxBarcodeHeights.Add("8", customerMaxBarcodeHeight8);
                    maxBarcodeHeights.Add("10", customerMaxBarcodeHeight10);
                    maxBarcodeHeights.Add("12", customerMaxBarcodeHeight12);
                    maxBarcodeHeights.Add("14", customerMaxBarcodeHeight14);
                    maxBarcodeHeights.Add("16", customerMaxBarcodeHeight16);

                    maxBarcodeHeights.Add("1L", customerMaxBarcodeHeight1L);
                    maxBarcodeHeights.Add("2L", customerMaxBarcodeHeight2L);
                    maxBarcodeHeights.Add("4L", customerMaxBarcodeHeight4L);
                    maxBarcodeHeights.Add("6L", customerMaxBarcodeHeight6L);


                    // Keys "default", "landscape" and "landscapeOneBarcode" are the names the
                    // report object receives for the three mil limits.
                    Dictionary<string, int> customerMaxBarcodeMils = new Dictionary<string, int>();
                    customerMaxBarcodeMils.Add("default", customerMaxBarcodeMil);
                    customerMaxBarcodeMils.Add("landscape", customerMaxBarcodeMilL);
                    customerMaxBarcodeMils.Add("landscapeOneBarcode", customerMaxBarcode1LngMilL);

                    BarcodeReportObj.MaxBarcodeHeights = maxBarcodeHeights;
                    BarcodeReportObj.MaxBarcodeMilSizes = customerMaxBarcodeMils;
                    
                }

                // Margins default to 100 hundredths, which is 1.0 in PrintObject, when the option
                // value does not parse.
                double barcodeLM = 100;
                double barcodeRM = 100;
                double barcodeBM = 100;
                double barcodeTM = 100;
                double margin;

                // The option value is in hundredths. For example, "75" becomes 0.75 on
                // PrintObject, and PrintBarcodeReport later turns it back into 75.
                if (double.TryParse(ScannerObj.ConfigOptionsDictionary["100103"].CurrentValue.Value, out margin)) barcodeLM = margin;
                PrintObject.LeftMargin = barcodeLM / 100;

                if (double.TryParse(ScannerObj.ConfigOptionsDictionary["100104"].CurrentValue.Value, out margin)) barcodeRM = margin;
                PrintObject.RightMargin = barcodeRM / 100;

                if (double.TryParse(ScannerObj.ConfigOptionsDictionary["100101"].CurrentValue.Value, out margin)) barcodeTM = margin;
                PrintObject.TopMargin = barcodeTM / 100;

                if (double.TryParse(ScannerObj.ConfigOptionsDictionary["100102"].CurrentValue.Value, out margin)) barcodeBM = margin;
                PrintObject.BottomMargin = barcodeBM / 100;

                int landscape = 0;
                // Only the value 1 selects landscape. Any other number, or text that does not
                // parse (which leaves 0), gives portrait.
                int.TryParse(ScannerObj.ConfigOptionsDictionary["100105"].CurrentValue.Value, out landscape);
                if (landscape == 1)
                {
                    PrintObject.Landscape = true;
                }
                else
                {
                    PrintObject.Landscape = false;
                }

                byte paperIndex = 0;
                // A failed parse, including values above 255, leaves 0, so the first paper size is
                // selected. The index is set before PageSizeList is filled further down, and it
                // refers to that list.
                byte.TryParse(ScannerObj.ConfigOptionsDictionary["100100"].CurrentValue.Value, out paperIndex);
                PrintObject.PageSizeListIndex = paperIndex;
    
                // Paper size and orientation must already be set, because they are the inputs
                // here. maxBarcodesPerPage is passed by ref, so the report object may lower or
                // replace it.
                BarcodeReportObj.GetMaxBarcodesPerPage(PrintObject.PageSizeListIndex, PrintObject.Landscape ? 1 : 0, ref maxBarcodesPerPage);
                
                Dictionary<string, string> maxBarcodeDict = BarcodeReportObj.GetBarcodesPerPageList();


                // i is declared outside the loop so that afterwards it holds the number of entries
                // added to BarcodesPerPageList.
                int i = 0;
                for (i = 0; i < maxBarcodeDict.Count; i++)
                {
                    // Keys are expected to run "0", "1", "2" and so on. A missing key or a
                    // non-numeric value throws, and the method returns false.
                    int maxCount = int.Parse(maxBarcodeDict[i.ToString()]);
                    // Stops at the first count above either limit, so the list must be in
                    // ascending order for every allowed count to be kept. For example, with counts
                    // 1, 2, 4, 6, 8, a local limit of 6 and a cap of 12, it adds 1, 2, 4 and 6 and
                    // leaves i at 4.
                    if (maxCount > maxBarcodesPerPage || maxCount > plugInMaxBarcodesPerPage)
                    {
                        break;
                    }
                    else
                    {
                        PrintObject.BarcodesPerPageList.Add(maxBarcodeDict[i.ToString()]);
                    }
                }
                
                int savedBarcodesPerPageListIndex = -1;
                int.TryParse(ScannerObj.ConfigOptionsDictionary["100302"].CurrentValue.Value, out savedBarcodesPerPageListIndex);
                // A saved index is kept only if it points into the list just built; otherwise the
                // last (largest) entry is selected. In the example above, the valid range is 0 to
                // 3, and any other value gives 3.
                if (savedBarcodesPerPageListIndex >= 0 && savedBarcodesPerPageListIndex <= i - 1)
                {
                    PrintObject.BarcodesPerPageListIndex = savedBarcodesPerPageListIndex;
                }
                else
                {
                    PrintObject.BarcodesPerPageListIndex = (byte)(i - 1);
                }
                BarcodeReportObj.AppendLastParamBarcodes.Clear();
                string LastParamBarcodes = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/move-to-end-parameters");

                // Loads the mandatory parameter list into the shared ParamBarcodes state, using
                // the reporter settings XML and the cable-type path.
                ParamBarcodes.LoadMandatoryParamList(_AppResource.GetSettingXML("/appconfig/settings/reporter"),
                                    "/reporter/mandatory-params/cable-type");

               
                // The setting holds a comma-separated list of parameters that are moved to the
                // end. An empty string still yields one empty item. A null setting makes Split
                // throw, and the method then returns false.
                string[] items = LastParamBarcodes.Split(new Char[] { ',' });
                BarcodeReportObj.AppendLastParamBarcodes.Clear();
                
                for (int j = 0; j < items.Length; j++)
                {
                    BarcodeReportObj.AppendLastParamBarcodes.Add(items[j]);
                }

                // Entries are keyed "0" upward and each is cast to NGReporter.milSizeInfo. Only
                // its description goes into the dialog list, in key order.
                Dictionary<string, Object> milSizeInfo = BarcodeReportObj.GetBarcodeFormats();
                for (int j = 0; j < milSizeInfo.Count; j++)
                {
                    PrintObject.MilSizeList.Add(((NGReporter.milSizeInfo)milSizeInfo[j.ToString()]).desc);
                }

                int mil_index = 0;
                // The saved mil index is used as is, without a range check against MilSizeList. A
                // failed parse leaves 0.
                int.TryParse(ScannerObj.ConfigOptionsDictionary["100301"].CurrentValue.Value, out mil_index);
                PrintObject.MilSizeListIndex = mil_index;

                PrintObject.MilSizeDesc = ScannerObj.ConfigOptionsDictionary["100301"].CurrentValue.Caption;

                // For an image settings report, the layout never resets to defaults. Otherwise it
                // resets unless option "100306" is "0".
                if (PrintObject.ImageSettingsReport)
                {
                    PrintObject.BarcodeLayoutResetToDefaults = false;
                }
                else
                {
                    PrintObject.BarcodeLayoutResetToDefaults = ScannerObj.ConfigOptionsDictionary["100306"].CurrentValue.Value != "0";
                }
                    
                // Option "100306" maps "0" to ResetDefaults, "1" to RestoreFromSFDD, and any other
                // value to KeepUnspecified.
                PrintObject.DefaultType = (ScannerObj.ConfigOptionsDictionary["100306"].CurrentValue.Value == "0") ? GlobalEnumerations.BarcodeProgrammingDefaultTypes.ResetDefaults :
                                          (ScannerObj.ConfigOptionsDictionary["100306"].CurrentValue.Value == "1") ? GlobalEnumerations.BarcodeProgrammingDefaultTypes.RestoreFromSFDD : GlobalEnumerations.BarcodeProgrammingDefaultTypes.KeepUnspecified;
                    
                // A value of "0" means all parameters are laid out; any other value clears the
                // flag.
                PrintObject.BarcodeLayoutAllParameters = ScannerObj.ConfigOptionsDictionary["100304"].CurrentValue.Value == "0";
                    
                // These flags are true only for the exact text "1".
                PrintObject.FirstEnableParamsBarcode = ScannerObj.ConfigOptionsDictionary["100401"].CurrentValue.Value == "1";
                PrintObject.LastDisableParamsBarcode = ScannerObj.ConfigOptionsDictionary["100402"].CurrentValue.Value == "1";
                PrintObject.BarcodeLayoutCaptions = ScannerObj.ConfigOptionsDictionary["100303"].CurrentValue.Value == "1";

                PrintObject.EraseAllRules = ScannerObj.ConfigOptionsDictionary["100307"].CurrentValue.Value == "1";

                ResourceObj.FooterTextLine1 = _AppResource.GetSettingNode("/appconfig/settings/reporter/footer-text1");
                ResourceObj.FooterTextLine2 = _AppResource.GetSettingNode("/appconfig/settings/reporter/footer-text2");

        
                //reporter diagonal layout
                bool bdiagonalLayout = true;
                // Diagonal layout stays on unless the setting parses as a boolean.
                if (bool.TryParse(_AppResource.GetSettingNode("/appconfig/settings/reporter/diagonal-layout"), out bool diagonalLayout)) bdiagonalLayout = diagonalLayout;
                BarcodeReportObj.DiagonalLayout = bdiagonalLayout;
                              

                // Paper names are appended in the order the report object's dictionary enumerates
                // them, which is the order PageSizeListIndex refers to.
                foreach (KeyValuePair<string, PaperType> entry in BarcodeReportObj.GetPaperSizeList())
                {
                    PrintObject.PageSizeList.Add(entry.Value.PaperName);
                }

                ResourceObj.LogoBitmap = VendorInfo.GetImage("PrintLogo");
                // Resource info is handed back only after the footer text and logo are set on it.
                BarcodeReportObj.SetResourceInfo(ResourceObj);

                BarcodeReportObj.DisplayEnableDisableParamBarcodes = true;

                // The summary block placed on the barcode report. SerialNumber and PlugInName both
                // take the plugin's full name.
                SummaryReportInfo SummaryObj = new SummaryReportInfo();
                SummaryObj.ScannerName = ScannerObj.Family;
                SummaryObj.SerialNumber = ScannerObj.Plugin.FullName;
                SummaryObj.ConfigFileName = ScannerObj.ConfigName;
                SummaryObj.FileVersion = ScannerObj.ConfigFileVersion;
                // Both dates are formatted with the current culture. The modify date uses a day,
                // an abbreviated month name and a two-digit year.
                SummaryObj.FilePrintDate = DateTime.Now.ToString();
                SummaryObj.FileModifyDate = ScannerObj.ConfigFileModifiedDate.ToString("dd-MMM-yy");
                SummaryObj.ScannerBitmap = ScannerObj.Plugin.Picture;
                SummaryObj.FirmwareVersion = ScannerObj.Plugin.Revision;
                SummaryObj.WindowsFileName = Path.GetFileName(ScannerObj.ConfigFileName); // because we need full path for scanner, but
                SummaryObj.PlugInName = ScannerObj.Plugin.FullName;                       
                SummaryObj.FooterBitmap = VendorInfo.GetImage("PrintFooterLogo");
                BarcodeReportObj.SetSummaryInfo(SummaryObj);

            }
            catch (Exception ex)
            {
                // Any failure in the main block is logged with the full exception text and
                // reported to the caller as false.
                ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// function to print reports
        /// </summary>
        /// <param name="ScannerObj"></param>
        /// <param name="ReportType"></param>
        /// <param name="PrintObject"></param>
        public void PrintBarcodeReport(Scanner ScannerObj, int ReportType, ref NGPrint PrintObject)
        {           
            // Barcode info is loaded for the given report type before the layout is applied. With
            // a null PrintObject, the report prints with whatever layout the report object already
            // holds.
            BarcodeReportObj.SetBarcodeInfo(ScannerObj, ReportType);

            if (PrintObject != null)
            {
                BarcodeReportObj.PageOrientation = PrintObject.Landscape ? 1 : 0;
                // Converts the margins back to hundredths and truncates them. For example, 0.755
                // becomes 75.
                BarcodeReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                BarcodeReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                BarcodeReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                BarcodeReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                BarcodeReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;
            }
            // Not wrapped in a try, so print errors reach the caller.
            BarcodeReportObj.PrintReport();
        }

       
        /// <summary>
        /// Writes the barcode report as RTF using the state left by the last initialization or
        /// print. Returns false after logging if saving throws.
        /// </summary>
        public bool SaveBarcodeReport(string fileName, int ReportType)
        {
            try
            {
                BarcodeReportObj.SaveRTFReport(fileName);
            }
            catch (Exception ex)
            {
                ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies the dialog's current layout into SummaryReportObj and regenerates the preview
        /// document. Returns false after logging on any exception.
        /// </summary>
        public bool RefreshSummaryReportPrintDialog(Scanner ScannerObj, ref NGPrint PrintObject)
        {
            try
            {
                SummaryReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                SummaryReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                SummaryReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                SummaryReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                SummaryReportObj.PageOrientation = PrintObject.Landscape ? 1 : 0;
                SummaryReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;

                // The scanner buffers and parameter info are rebuilt only when the changed-only
                // choice differs from what the report already holds, so repeated refreshes with
                // the same choice skip that work.
                if (SummaryReportObj.OnlyChangedParams != PrintObject.BarcodeLayoutDefaultParameters)
                {
                    SummaryReportObj.OnlyChangedParams = PrintObject.BarcodeLayoutDefaultParameters;

                    //refresh scannner based on dropdown list selection
                    GetManager().RefreshScannerHexBuffers(ScannerObj);

                    SummaryReportObj.SetParamInfo(ScannerObj);

                }

                SummaryReportObj.OnlyChangedParams = PrintObject.BarcodeLayoutDefaultParameters;
                // The old document is dropped before generation. If generation throws, PrintObject
                // is left with no document and the method returns false.
                PrintObject.Document = null;
                PrintObject.Document = SummaryReportObj.GenerateFixedDocumentReport();

            }
            catch (Exception ex)
            {
                ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies the dialog's layout into SMSReportObj and regenerates its preview document.
        /// Unlike the summary refresh, no parameter info is rebuilt here.
        /// </summary>
        public bool RefreshSMSReportPrintDialog(Scanner ScannerObj, ref NGPrint PrintObject)
        {
            try
            {
                SMSReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                SMSReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                SMSReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                SMSReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                SMSReportObj.PageOrientation = PrintObject.Landscape ? 1 : 0;
                SMSReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;
                
                PrintObject.Document = null;
                PrintObject.Document = SMSReportObj.GenerateFixedDocumentReport();
            }
            catch (Exception ex)
            {
                ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets up SummaryReportObj and the dialog's page settings from the scanner's config
        /// options. It ends by loading the scanner's parameters into the report. Returns false
        /// after logging on any exception, except a Synapse load failure, which is only logged.
        /// </summary>
        public bool InitializeSummaryReportPrintDialog(Scanner ScannerObj, ref NGPrint PrintObject, bool AddAsAttachment)
        {
            try
            {

                //refresh scannner based on default dropdown list selection
                GetManager().RefreshScannerHexBuffers(ScannerObj);

                // Nested so that a Synapse load failure is logged without stopping the summary
                // setup.
                try
                {
                    ParamBarcodes.SynapseBufferData = new NGSynapseCodec.SynapseCodec(Paths.ResourceFilePath + @"\Synapse\SynapseBufferMeta.xml").MetaObject;
                    ParamBarcodes.SynapseMetaFileVersion = "1.0";
                }
                catch (Exception ex)
                {
                    ReporterUtil.LogError("Synapse Load Error", ex);
                }

                // InitSummaryReport must run before GetResourceInfo and the setters below, which
                // work on the reset report.
                SummaryReportObj.InitSummaryReport();
                ResourceInfo ResourceObj = SummaryReportObj.GetResourceInfo();

                ResourceObj.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink");

                // Paper names are appended to PageSizeList; PageSizeListIndex below indexes into
                // this order.
                foreach (KeyValuePair<string, PaperType> entry in SummaryReportObj.GetPaperSizeList())
                {
                    PrintObject.PageSizeList.Add(entry.Value.PaperName);
                }

                int landscape = 0;
                int.TryParse(ScannerObj.ConfigOptionsDictionary["100105"].CurrentValue.Value, out landscape);
                if (landscape == 1)
                {
                    PrintObject.Landscape = true;
                }
                else
                {
                    PrintObject.Landscape = false;
                }


                double barcodeLM = 100;
                double barcodeRM = 100;
                double barcodeBM = 100;
                double barcodeTM = 100;
                double margin;

                // Same conversion as the barcode dialog: the hundredths value is divided by 100,
                // with 100 (1.0) used when parsing fails.
                if (double.TryParse(ScannerObj.ConfigOptionsDictionary["100103"].CurrentValue.Value, out margin)) barcodeLM = margin;
                PrintObject.LeftMargin = barcodeLM / 100;

                if (double.TryParse(ScannerObj.ConfigOptionsDictionary["100104"].CurrentValue.Value, out margin)) barcodeRM = margin;
                PrintObject.RightMargin = barcodeRM / 100;

                if (double.TryParse(ScannerObj.ConfigOptionsDictionary["100101"].CurrentValue.Value, out margin)) barcodeTM = margin;
                PrintObject.TopMargin = barcodeTM / 100;

                if (double.TryParse(ScannerObj.ConfigOptionsDictionary["100102"].CurrentValue.Value, out margin)) barcodeBM = margin;
                PrintObject.BottomMargin = barcodeBM / 100;

                byte paperIndex = 0;
                byte.TryParse(ScannerObj.ConfigOptionsDictionary["100100"].CurrentValue.Value, out paperIndex);
                PrintObject.PageSizeListIndex = paperIndex;          

                // When the report is added as an attachment, BarcodeLayoutAllParameters keeps
                // whatever the caller already set.
                if(!AddAsAttachment)
                    PrintObject.BarcodeLayoutAllParameters = ScannerObj.ConfigOptionsDictionary["100304"].CurrentValue.Value == "0";

                ResourceObj.LogoBitmap = VendorInfo.GetImage("PrintLogo");
                SummaryReportObj.SetResourceInfo(ResourceObj);

                SummaryReportInfo SummaryObj = new SummaryReportInfo();
                SummaryObj.ScannerName = ScannerObj.Family;
                SummaryObj.SerialNumber = ScannerObj.Plugin.FullName;
                SummaryObj.ConfigFileName = ScannerObj.ConfigName;
                SummaryObj.FileVersion = ScannerObj.ConfigFileVersion;
                SummaryObj.FilePrintDate = DateTime.Now.ToString();
                SummaryObj.FileModifyDate = ScannerObj.ConfigFileModifiedDate.ToString("dd-MMM-yy");
                SummaryObj.ScannerBitmap = ScannerObj.Plugin.Picture;
                SummaryObj.FirmwareVersion = ScannerObj.Plugin.Revision;
                SummaryObj.WindowsFileName = Path.GetFileName(ScannerObj.ConfigFileName); // because we need full path for scanner, but
                SummaryObj.PlugInName = ScannerObj.Plugin.FullName;                       //for summary report, its 1 line only in top corner of page
                SummaryObj.Notes = ScannerObj.Notes;
                SummaryObj.FooterBitmap = VendorInfo.GetImage("PrintFooterLogo");
                SummaryReportObj.SetSummaryInfo(SummaryObj);
                
                //update scanner info  
                SummaryReportObj.SetParamInfo(ScannerObj);
            }
            catch (Exception ex)
            {
                ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets up SMSReportObj and the dialog's page settings. Unlike the other two dialogs,
        /// orientation, margins and paper size are read from application preferences under the same
        /// keys, not from the scanner's config options.
        /// </summary>
        public bool InitializeSMSReportPrintDialog(Scanner ScannerObj, ref NGPrint PrintObject)
        {
            try
            {
                SMSReportObj.InitSMSReport();
                ResourceInfo ResourceObj = SMSReportObj.GetResourceInfo();

                ResourceObj.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink");

                foreach (KeyValuePair<string, PaperType> entry in SMSReportObj.GetPaperSizeList())
                {
                    PrintObject.PageSizeList.Add(entry.Value.PaperName);
                }
                int landscape = 0;
                // PreferenceGet results are parsed the same way as config options: only 1 selects
                // landscape.
                int.TryParse(GetManager().Resources.PreferenceGet("100105"), out landscape);
                if (landscape == 1)
                {
                    PrintObject.Landscape = true;
                }
                else
                {
                    PrintObject.Landscape = false;
                }


                double barcodeLM = 100;
                double barcodeRM = 100;
                double barcodeBM = 100;
                double barcodeTM = 100;
                double margin;

                if (double.TryParse(GetManager().Resources.PreferenceGet("100103"), out margin)) barcodeLM = margin;
                PrintObject.LeftMargin = barcodeLM / 100;

                if (double.TryParse(GetManager().Resources.PreferenceGet("100104"), out margin)) barcodeRM = margin;
                PrintObject.RightMargin = barcodeRM / 100;

                if (double.TryParse(GetManager().Resources.PreferenceGet("100101"), out margin)) barcodeTM = margin;
                PrintObject.TopMargin = barcodeTM / 100;

                if (double.TryParse(GetManager().Resources.PreferenceGet("100102"), out margin)) barcodeBM = margin;
                PrintObject.BottomMargin = barcodeBM / 100;

                byte paperIndex = 0;
                // A failed parse or a value above 255 leaves paper index 0.
                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out paperIndex);
                PrintObject.PageSizeListIndex = paperIndex;

                ResourceObj.LogoBitmap = VendorInfo.GetImage("PrintLogo");
                SMSReportObj.SetResourceInfo(ResourceObj);

                SMSReportInfo SummaryObj = new SMSReportInfo();
                SummaryObj.ScannerName = ScannerObj.Family;
                SummaryObj.SerialNumber = ScannerObj.Plugin.FullName;
                SummaryObj.ConfigFileName = ScannerObj.ConfigName;
                SummaryObj.FileVersion = ScannerObj.ConfigFileVersion;
                SummaryObj.FilePrintDate = DateTime.Now.ToString();
                SummaryObj.FileModifyDate = ScannerObj.ConfigFileModifiedDate.ToString("dd-MMM-yy");
                SummaryObj.ScannerBitmap = ScannerObj.Plugin.Picture;
                SummaryObj.FirmwareVersion = ScannerObj.Plugin.Revision;
                SummaryObj.WindowsFileName = Path.GetFileName(ScannerObj.ConfigFileName); // because we need full path for scanner, but
                SummaryObj.PlugInName = ScannerObj.Plugin.FullName;
                SummaryObj.Notes = ScannerObj.Notes;
                SummaryObj.FooterBitmap = VendorInfo.GetImage("PrintFooterLogo");
                SMSReportObj.SetSummaryInfo(SummaryObj);

                //update scanner info  
                SMSReportObj.SetParamInfo(ScannerObj);
            }
            catch (Exception ex)
            {
                ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Applies the dialog layout, when a PrintObject is given, and prints the summary report as
        /// it was last built. Exceptions are not caught here.
        /// </summary>
        public void PrintSummaryBarcodeReport(ref NGPrint PrintObject)
        {
            if (PrintObject != null)
            {
                SummaryReportObj.PageOrientation = PrintObject.Landscape ? 1 : 0;
                SummaryReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                SummaryReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                SummaryReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                SummaryReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                SummaryReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;
            }
            SummaryReportObj.PrintReport();
        }
        /// <summary>
        /// Applies the dialog layout, when a PrintObject is given, and prints the SMS report.
        /// Exceptions reach the caller.
        /// </summary>
        public void PrintSMSBarcodeReport(ref NGPrint PrintObject)
        {
            if (PrintObject != null)
            {
                SMSReportObj.PageOrientation = PrintObject.Landscape ? 1 : 0;
                SMSReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                SMSReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                SMSReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                SMSReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                SMSReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;
            }
            SMSReportObj.PrintReport();
        }

        /// <summary>
        /// Writes the SMS report as RTF from its current state and returns false after logging if
        /// this throws.
        /// </summary>
        public bool SaveSMSReport(string fileName)
        {
            try
            {
                SMSReportObj.SaveRTFReport(fileName);
            }
            catch (Exception ex)
            {
                ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Saves the summary report with whatever OnlyChangedParams value it already holds.
        /// </summary>
        public bool SaveSummaryReport(string fileName)
        {
            try
            {
                SummaryReportObj.SaveRTFReport(fileName);
            }
            catch (Exception ex)
            {
                ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The changed-only flag stays set on the shared report object after saving, so later
        /// refreshes, prints and saves start from it. The parameter info itself is not rebuilt
        /// here.
        /// </summary>
        public bool SaveSummaryReport(string fileName, bool IsOnlyChangedFromDef)
        {
            try
            {
                SummaryReportObj.OnlyChangedParams = IsOnlyChangedFromDef;
                SummaryReportObj.SaveRTFReport(fileName);
            }
            catch (Exception ex)
            {
                ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }
            return true;
        }
        #endregion
    }
}
