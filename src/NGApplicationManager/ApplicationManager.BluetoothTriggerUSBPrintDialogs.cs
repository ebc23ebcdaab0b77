/*
 * Builds print-preview documents for single-barcode sheets: Bluetooth SPP and HID pairing, trigger
 * barcodes and USB COMM. Each kind has its own report object held on the ApplicationManager. Each
 * kind has an Initialize method that prepares its report object, fills the NGPrint's mil-size and
 * paper-size lists, and loads orientation, margins and paper index from stored preferences. All
 * kinds except the trigger barcode also have a Refresh method that copies the NGPrint's current
 * choices back into the report object and regenerates the fixed document, reading the values
 * Initialize seeded. Margins are whole numbers in preferences and report objects but a hundredth
 * of that in NGPrint. Every method logs any exception and returns false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Documents;
using System.Xml.XPath;
using Microsoft.Win32;

using NGReporter;
using NGSolutionGlobals;
using NGSynapseCodec;
using NGUDIParsingCodec;
using NGDLParsingCodec;
using NGVendor;
using System.ServiceProcess;
using NGScannerCommunication;

namespace NGApplicationManager
{
    public partial class ApplicationManager : ISFDApplicationManagerHelper, IScannerDataProvider
    {
        #region Bluetooth Profile

        #region Serial Port Profile MASTER

        /// <summary>
        /// Copies the dialog's current choices from PrintObject into the SPP master report object,
        /// sets its barcode content and captions, then replaces PrintObject.Document with a newly
        /// generated fixed document.
        /// </summary>
        public bool RefreshSerialProfileMasterPrintDialog(string barcodeData, ref NGPrint PrintObject)
        {
            try
            {
                // NGPrint holds margins as fractions and the report as whole numbers, so each is
                // multiplied by 100 and truncated by the int cast: 0.75 gives 75, 0.757 also gives
                // 75.
                PairingSPPMasterBarcodeReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                PairingSPPMasterBarcodeReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                PairingSPPMasterBarcodeReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                PairingSPPMasterBarcodeReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                // Uses the same 1 = landscape, 0 = portrait encoding that Initialize reads from
                // the orientation preference.
                PairingSPPMasterBarcodeReportObj.PageOrientation = PrintObject.Landscape ? 1 : 0;
                PairingSPPMasterBarcodeReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;
                PairingSPPMasterBarcodeReportObj.IncludeCaptions = PrintObject.BarcodeLayoutCaptions;
                string barcodePrefix = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/pairing-barcode-report-cradle/pairing-barcode-prefix");
                // Both captions come from the resources loaded by LoadReportResources in
                // Initialize; only the SPP master dialog sets the extra Bluetooth profile caption.
                string barcodeTitle = PairingSPPMasterBarcodeReportObj.GetReportResource("pairing-barcode-report-spp-master/pairing-barcode-caption");
                string barcodeBluetoothProfile = PairingSPPMasterBarcodeReportObj.GetReportResource("pairing-barcode-report-spp-master/pairing-barcode-profile-caption");

                // The caller's string is encoded as given; Initialize publishes the configured
                // pairing data in PrintObject.PairingBarcode, which is the value a caller can pass
                // back here.
                PairingSPPMasterBarcodeReportObj.BarcodeData = barcodeData;
                PairingSPPMasterBarcodeReportObj.BarcodeTypeSelection = BarcodeTypes.SERIALPROFILEMASTERBARCODE;
                PairingSPPMasterBarcodeReportObj.Caption = barcodeTitle;
                PairingSPPMasterBarcodeReportObj.BluetoothProfileCaption = barcodeBluetoothProfile;

                // MilSizeListIndex points into the list Initialize built from GetBarcodeFormats
                // keys "0", "1", … in order, so index n selects the format stored under key n.
                PairingSPPMasterBarcodeReportObj.SetMilSize(PrintObject.MilSizeListIndex);

                // Because Document is cleared first, a throw from GenerateFixedDocumentReport
                // leaves PrintObject.Document null rather than the previous preview, and the
                // method returns false.
                PrintObject.Document = null;
                PrintObject.Document = PairingSPPMasterBarcodeReportObj.GenerateFixedDocumentReport();
            }
            catch (Exception ex)
            {
                // The full exception text goes to the log; report fields already assigned above
                // keep their new values.
                ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Prepares the SPP master report object and seeds PrintObject with lists and
        /// preference-based defaults. It also records the active kind in the shared
        /// SingleBarcodeReportType field.
        /// </summary>
        public bool InitializeSerialProfileMasterPrintDialog(string barcodeData, ref NGPrint PrintObject)
        {
            try
            {
                SingleBarcodeReportType = BarcodeTypes.SERIALPROFILEMASTERBARCODE;
                // Runs ahead of the resource load and the IncludeCaptions read below, as in every
                // Initialize method here.
                PairingSPPMasterBarcodeReportObj.InitSingleBarcodeReport();

                ResourceInfo rI = new ResourceInfo();
                // LoadReportResources fills rI through ref; the hyperlink setting and print logo
                // are then added, and the completed info is handed to the report with
                // SetResourceInfo.
                PairingSPPMasterBarcodeReportObj.LoadReportResources(GlobalEnumerations.ReportTypes.SERIALPROFILEMASTERBARCODE, ref rI);
                rI.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink");
                rI.LogoBitmap = VendorInfo.GetImage("PrintLogo");
                PairingSPPMasterBarcodeReportObj.SetResourceInfo(rI);

                // The captions option starts from the report object's own value; Refresh later
                // writes the dialog's choice back into the report.
                PrintObject.BarcodeLayoutCaptions = PairingSPPMasterBarcodeReportObj.IncludeCaptions;

                // The incoming barcodeData is replaced by the configured value; all four pairing
                // Initialize methods in this file read this same cradle setting path.
                barcodeData = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/pairing-barcode-report-cradle/pairing-barcode-data");

                PrintObject.PairingBarcode = barcodeData;

                // Keys are read as "0" through Count-1. A gap in the keys throws
                // KeyNotFoundException, and a value that is not a milSizeInfo throws
                // InvalidCastException; either is caught below and yields false.
                Dictionary<string, object> barcodeFormats = PairingSPPMasterBarcodeReportObj.GetBarcodeFormats();
                for (int i = 0; i < barcodeFormats.Count; i++)
                {
                    // Example: formats under "0", "1", "2" append three descriptions in that
                    // order. Entries are appended after whatever MilSizeList already holds.
                    PrintObject.MilSizeList.Add(((milSizeInfo)barcodeFormats[i.ToString()]).desc);
                }

                // Selects the first format added above, the one under key "0".
                PrintObject.MilSizeListIndex = 0;

                // Paper names follow the dictionary's enumeration order; the paper index set below
                // and PaperSizeIndex in Refresh both index into this order.
                foreach (KeyValuePair<string, PaperType> p in PairingSPPMasterBarcodeReportObj.GetPaperSizeList())
                {
                    PrintObject.PageSizeList.Add(p.Value.PaperName);
                }

                int printOrientation = 0;
                // Int32.TryParse sets printOrientation to 0 on any failure, including a missing,
                // empty or non-numeric preference. Only a stored 1 gives landscape; 2 or -1 give
                // portrait.
                Int32.TryParse(GetManager().Resources.PreferenceGet("100105"), out printOrientation);
                if (printOrientation == 1)
                {
                    PrintObject.Landscape = true;
                }
                else
                {
                    PrintObject.Landscape = false;
                }

                // Each margin defaults to 100 when its preference fails to parse, which becomes
                // 1.0 in NGPrint.
                double _leftMargin = 100, _rightMargin = 100, _bottomMargin = 100, _topMargin = 100;
                double margin;
                // The guard keeps the default on failure, since TryParse would otherwise have left
                // margin at 0. Example: a stored "50" gives 50 / 100 = 0.5, and Refresh turns 0.5
                // back into 50. Parsing follows the current culture's number format.
                if (double.TryParse(GetManager().Resources.PreferenceGet("100103"), out margin)) _leftMargin = margin;
                PrintObject.LeftMargin = _leftMargin / 100;

                if (double.TryParse(GetManager().Resources.PreferenceGet("100104"), out margin)) _rightMargin = margin;
                PrintObject.RightMargin = _rightMargin / 100;

                // margin is shared by all four reads; each one is copied out immediately, so an
                // earlier value never leaks into a later margin.
                if (double.TryParse(GetManager().Resources.PreferenceGet("100101"), out margin)) _topMargin = margin;
                PrintObject.TopMargin = _topMargin / 100;

                if (double.TryParse(GetManager().Resources.PreferenceGet("100102"), out margin)) _bottomMargin = margin;
                PrintObject.BottomMargin = _bottomMargin / 100;

                byte _paperSizeIndex = 0;
                // Byte.TryParse yields 0 for anything outside 0–255 or non-numeric, such as "300"
                // or "-1", so the first paper entry is selected then.
                Byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out _paperSizeIndex);
                PrintObject.PageSizeListIndex = _paperSizeIndex;

            }
            catch (Exception ex)
            {
                // PrintObject keeps whatever lists and fields were filled before the failure.
                ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }
            return true;
        }

        #endregion

        #region Serial Port Profile SLAVE

        /// <summary>
        /// Same flow as the SPP master refresh, but for the slave report object. It sets only the
        /// main caption, with no Bluetooth profile caption.
        /// </summary>
        public bool RefreshSerialProfileSlavePrintDialog(string barcodeData, ref NGPrint PrintObject)
        {
            try
            {
                // Fraction-to-whole conversion with truncation: 0.25 gives 25.
                PairingSPPSlaveBarcodeReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                PairingSPPSlaveBarcodeReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                PairingSPPSlaveBarcodeReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                PairingSPPSlaveBarcodeReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                // Landscape maps to 1 and portrait to 0, matching the orientation preference
                // Initialize reads.
                PairingSPPSlaveBarcodeReportObj.PageOrientation = PrintObject.Landscape ? 1 : 0;
                PairingSPPSlaveBarcodeReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;
                PairingSPPSlaveBarcodeReportObj.IncludeCaptions = PrintObject.BarcodeLayoutCaptions;
                string barcodePrefix = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/pairing-barcode-report-cradle/pairing-barcode-prefix");
                // The caption is looked up under the slave resource section, loaded by this report
                // object's Initialize call.
                string barcodeTitle = PairingSPPSlaveBarcodeReportObj.GetReportResource("pairing-barcode-report-spp-slave/pairing-barcode-caption");

                // barcodeData is encoded unchanged; PrintObject.PairingBarcode from Initialize
                // holds the configured value a caller can supply.
                PairingSPPSlaveBarcodeReportObj.BarcodeData = barcodeData;
                PairingSPPSlaveBarcodeReportObj.BarcodeTypeSelection = BarcodeTypes.SERIALPROFILESLAVEBARCODE;
                PairingSPPSlaveBarcodeReportObj.Caption = barcodeTitle;

                // The index refers to the MilSizeList order built from keys "0", "1", … in
                // Initialize.
                PairingSPPSlaveBarcodeReportObj.SetMilSize(PrintObject.MilSizeListIndex);

                // If generation throws, Document stays null and false is returned.
                PrintObject.Document = null;
                PrintObject.Document = PairingSPPSlaveBarcodeReportObj.GenerateFixedDocumentReport();
            }
            catch (Exception ex)
            {
                ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Seeds PrintObject for the SPP slave sheet and marks SERIALPROFILESLAVEBARCODE as the
        /// active single-barcode kind.
        /// </summary>
        public bool InitializeSerialProfileSlavePrintDialog(string barcodeData, ref NGPrint PrintObject)
        {
            try
            {
                SingleBarcodeReportType = BarcodeTypes.SERIALPROFILESLAVEBARCODE;
                PairingSPPSlaveBarcodeReportObj.InitSingleBarcodeReport();

                ResourceInfo rI = new ResourceInfo();
                // The ref parameter lets the report fill rI; the hyperlink and logo assigned after
                // this call complete it.
                PairingSPPSlaveBarcodeReportObj.LoadReportResources(GlobalEnumerations.ReportTypes.SERIALPROFILESLAVEBARCODE, ref rI);
                rI.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink");
                rI.LogoBitmap = VendorInfo.GetImage("PrintLogo");
                PairingSPPSlaveBarcodeReportObj.SetResourceInfo(rI);

                PrintObject.BarcodeLayoutCaptions = PairingSPPSlaveBarcodeReportObj.IncludeCaptions;

                // Replaces the argument with the shared cradle pairing-data setting, the same path
                // the other pairing dialogs read.
                barcodeData = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/pairing-barcode-report-cradle/pairing-barcode-data");

                PrintObject.PairingBarcode = barcodeData;

                Dictionary<string, object> barcodeFormats = PairingSPPSlaveBarcodeReportObj.GetBarcodeFormats();
                // The keys must run "0" to Count-1 without gaps; otherwise an exception is caught
                // below and the method returns false.
                for (int i = 0; i < barcodeFormats.Count; i++)
                {
                    PrintObject.MilSizeList.Add(((milSizeInfo)barcodeFormats[i.ToString()]).desc);
                }

                PrintObject.MilSizeListIndex = 0;

                // Paper names are appended in dictionary order; PageSizeListIndex refers to this
                // order.
                foreach (KeyValuePair<string, PaperType> p in PairingSPPSlaveBarcodeReportObj.GetPaperSizeList())
                {
                    PrintObject.PageSizeList.Add(p.Value.PaperName);
                }

                int printOrientation = 0;
                // A failed parse leaves 0, so portrait is the fallback.
                Int32.TryParse(GetManager().Resources.PreferenceGet("100105"), out printOrientation);
                if (printOrientation == 1)
                {
                    PrintObject.Landscape = true;
                }
                else
                {
                    PrintObject.Landscape = false;
                }

                // When a margin preference is missing or unparsable, the default 100 becomes 1.0
                // here.
                double _leftMargin = 100, _rightMargin = 100, _bottomMargin = 100, _topMargin = 100;
                double margin;
                if (double.TryParse(GetManager().Resources.PreferenceGet("100103"), out margin)) _leftMargin = margin;
                PrintObject.LeftMargin = _leftMargin / 100;

                if (double.TryParse(GetManager().Resources.PreferenceGet("100104"), out margin)) _rightMargin = margin;
                PrintObject.RightMargin = _rightMargin / 100;

                if (double.TryParse(GetManager().Resources.PreferenceGet("100101"), out margin)) _topMargin = margin;
                PrintObject.TopMargin = _topMargin / 100;

                if (double.TryParse(GetManager().Resources.PreferenceGet("100102"), out margin)) _bottomMargin = margin;
                PrintObject.BottomMargin = _bottomMargin / 100;

                byte _paperSizeIndex = 0;
                // A failed or out-of-range parse leaves 0, selecting the first paper entry.
                Byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out _paperSizeIndex);
                PrintObject.PageSizeListIndex = _paperSizeIndex;

            }
            catch (Exception ex)
            {
                ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }
            return true;
        }
        #endregion

        #region Trigger Barcode ADF
        /// <summary>
        /// Prepares the trigger-barcode report object and seeds PrintObject. Here barcodeData is a
        /// settings path looked up with GetSettingNode, not the barcode content itself. This file
        /// has no matching Refresh method.
        /// </summary>
        public bool InitializeTriggerBarcodePrintDialog(string barcodeData, ref NGPrint PrintObject, bool IsADFTrigger)
        {
            try
            {
                // The active kind is TRIGGERBARCODE whichever resource set is chosen below.
                SingleBarcodeReportType = BarcodeTypes.TRIGGERBARCODE;
                TriggerBarcodeReportObj.InitSingleBarcodeReport();
                
                ResourceInfo rI = new ResourceInfo();
                // IsADFTrigger only selects which resource set fills rI; every other step is
                // identical for both trigger kinds.
                if (IsADFTrigger)
                {
                    TriggerBarcodeReportObj.LoadReportResources(GlobalEnumerations.ReportTypes.TRIGGERBARCODEADF, ref rI);
                }
                else
                {
                    TriggerBarcodeReportObj.LoadReportResources(GlobalEnumerations.ReportTypes.TRIGGERBARCODHHP, ref rI);
                }
                
                rI.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink");
                rI.LogoBitmap = VendorInfo.GetImage("PrintLogo");
                TriggerBarcodeReportObj.SetResourceInfo(rI);

                PrintObject.BarcodeLayoutCaptions = TriggerBarcodeReportObj.IncludeCaptions;

                // The argument is used as a settings path and then overwritten with the value
                // found there. PrintObject.PairingBarcode receives that looked-up value.
                barcodeData = GetManager()._AppResource.GetSettingNode(barcodeData);

                PrintObject.PairingBarcode = barcodeData;

                Dictionary<string, object> barcodeFormats = TriggerBarcodeReportObj.GetBarcodeFormats();
                // Each key "0" to Count-1 must exist and hold a milSizeInfo, or the catch returns
                // false.
                for (int i = 0; i < barcodeFormats.Count; i++)
                {
                    PrintObject.MilSizeList.Add(((milSizeInfo)barcodeFormats[i.ToString()]).desc);
                }

                PrintObject.MilSizeListIndex = 0;

                foreach (KeyValuePair<string, PaperType> p in TriggerBarcodeReportObj.GetPaperSizeList())
                {
                    PrintObject.PageSizeList.Add(p.Value.PaperName);
                }

                int printOrientation = 0;
                // Orientation becomes landscape only for a stored 1; anything else, including a
                // failed parse, gives portrait.
                Int32.TryParse(GetManager().Resources.PreferenceGet("100105"), out printOrientation);
                if (printOrientation == 1)
                {
                    PrintObject.Landscape = true;
                }
                else
                {
                    PrintObject.Landscape = false;
                }

                // Margins use the same preference keys and the same /100 scaling as the other
                // dialogs: "80" gives 0.8, and a missing value gives 1.0.
                double _leftMargin = 100, _rightMargin = 100, _bottomMargin = 100, _topMargin = 100;
                double margin;
                if (double.TryParse(GetManager().Resources.PreferenceGet("100103"), out margin)) _leftMargin = margin;
                PrintObject.LeftMargin = _leftMargin / 100;

                if (double.TryParse(GetManager().Resources.PreferenceGet("100104"), out margin)) _rightMargin = margin;
                PrintObject.RightMargin = _rightMargin / 100;

                if (double.TryParse(GetManager().Resources.PreferenceGet("100101"), out margin)) _topMargin = margin;
                PrintObject.TopMargin = _topMargin / 100;

                if (double.TryParse(GetManager().Resources.PreferenceGet("100102"), out margin)) _bottomMargin = margin;
                PrintObject.BottomMargin = _bottomMargin / 100;

                byte _paperSizeIndex = 0;
                // A byte parse failure, for example from "256", leaves index 0.
                Byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out _paperSizeIndex);
                PrintObject.PageSizeListIndex = _paperSizeIndex;

            }
            catch (Exception ex)
            {
                ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }
            return true;
        }
        #endregion

        #endregion

        #region HID Profile

        #region HID Profile Master

        /// <summary>
        /// Builds the HID master preview from the cradle pairing report object, encoding
        /// barcodeData with the CODE128B type rather than a profile-specific barcode type.
        /// </summary>
        public bool RefreshHIDProfileMasterPrintDialog(string barcodeData, ref NGPrint PrintObject)
        {
            try
            {
                // Truncating scale-back: a NGPrint margin of 1.0 gives 100.
                PairingCradleBarcodeReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                PairingCradleBarcodeReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                PairingCradleBarcodeReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                PairingCradleBarcodeReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                PairingCradleBarcodeReportObj.PageOrientation = PrintObject.Landscape ? 1 : 0;
                PairingCradleBarcodeReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;
                PairingCradleBarcodeReportObj.IncludeCaptions = PrintObject.BarcodeLayoutCaptions;
                string barcodePrefix = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/pairing-barcode-report-cradle/pairing-barcode-prefix");
                // The caption comes from the cradle resource section, which matches the
                // PAIRINGCRADLEBARCODE resources loaded in Initialize.
                string barcodeTitle = PairingCradleBarcodeReportObj.GetReportResource("pairing-barcode-report-cradle/pairing-barcode-caption");

                PairingCradleBarcodeReportObj.BarcodeData = barcodeData;
                PairingCradleBarcodeReportObj.BarcodeTypeSelection = BarcodeTypes.CODE128B;
                PairingCradleBarcodeReportObj.Caption = barcodeTitle;

                // The index refers to the MilSizeList order built from keys "0", "1", … in
                // Initialize.
                PairingCradleBarcodeReportObj.SetMilSize(PrintObject.MilSizeListIndex);

                // A generation failure leaves Document null and returns false.
                PrintObject.Document = null;
                PrintObject.Document = PairingCradleBarcodeReportObj.GenerateFixedDocumentReport();
            }
            catch (Exception ex)
            {
                ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Seeds PrintObject for the HID master sheet using the cradle report object and records
        /// CODE128B in SingleBarcodeReportType, the same type Refresh selects.
        /// </summary>
        public bool InitializeHIDProfileMasterPrintDialog(string barcodeData, ref NGPrint PrintObject)
        {
            try
            {
                SingleBarcodeReportType = BarcodeTypes.CODE128B;
                PairingCradleBarcodeReportObj.InitSingleBarcodeReport();

                ResourceInfo rI = new ResourceInfo();
                PairingCradleBarcodeReportObj.LoadReportResources(GlobalEnumerations.ReportTypes.PAIRINGCRADLEBARCODE, ref rI);
                rI.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink");
                rI.LogoBitmap = VendorInfo.GetImage("PrintLogo");
                PairingCradleBarcodeReportObj.SetResourceInfo(rI);

                PrintObject.BarcodeLayoutCaptions = PairingCradleBarcodeReportObj.IncludeCaptions;

                // The argument is replaced by the cradle pairing-data setting and exposed through
                // PrintObject.PairingBarcode.
                barcodeData = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/pairing-barcode-report-cradle/pairing-barcode-data");

                PrintObject.PairingBarcode = barcodeData;

                Dictionary<string, object> barcodeFormats = PairingCradleBarcodeReportObj.GetBarcodeFormats();
                // Every key "0" to Count-1 must exist and hold a milSizeInfo; a gap or wrong type
                // ends in the catch.
                for (int i = 0; i < barcodeFormats.Count; i++)
                {
                    PrintObject.MilSizeList.Add(((milSizeInfo)barcodeFormats[i.ToString()]).desc);
                }

                PrintObject.MilSizeListIndex = 0;

                foreach (KeyValuePair<string, PaperType> p in PairingCradleBarcodeReportObj.GetPaperSizeList())
                {
                    PrintObject.PageSizeList.Add(p.Value.PaperName);
                }

                int printOrientation = 0;
                // A failed parse gives 0, so only a stored 1 yields landscape.
                Int32.TryParse(GetManager().Resources.PreferenceGet("100105"), out printOrientation);
                if (printOrientation == 1)
                {
                    PrintObject.Landscape = true;
                }
                else
                {
                    PrintObject.Landscape = false;
                }

                // The 100 defaults make a missing margin preference show as 1.0.
                double _leftMargin = 100, _rightMargin = 100, _bottomMargin = 100, _topMargin = 100;
                double margin;
                if (double.TryParse(GetManager().Resources.PreferenceGet("100103"), out margin)) _leftMargin = margin;
                PrintObject.LeftMargin = _leftMargin / 100;

                if (double.TryParse(GetManager().Resources.PreferenceGet("100104"), out margin)) _rightMargin = margin;
                PrintObject.RightMargin = _rightMargin / 100;

                if (double.TryParse(GetManager().Resources.PreferenceGet("100101"), out margin)) _topMargin = margin;
                PrintObject.TopMargin = _topMargin / 100;

                if (double.TryParse(GetManager().Resources.PreferenceGet("100102"), out margin)) _bottomMargin = margin;
                PrintObject.BottomMargin = _bottomMargin / 100;

                byte _paperSizeIndex = 0;
                // A failed or out-of-range byte parse selects paper index 0.
                Byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out _paperSizeIndex);
                PrintObject.PageSizeListIndex = _paperSizeIndex;

            }
            catch (Exception ex)
            {
                ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }
            return true;
        }

        #endregion

        #region HID Profile Slave

        /// <summary>
        /// Same flow as the other refresh methods, applied to the HID slave report object with the
        /// PAIRINGHIDPSLAVEBARCODE type.
        /// </summary>
        public bool RefreshHIDProfileSlavePrintDialog(string barcodeData, ref NGPrint PrintObject)
        {
            try
            {
                // Whole margins come from NGPrint fractions with truncation: 0.499 gives 49.
                PairingHIDPSlaveBarcodeReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                PairingHIDPSlaveBarcodeReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                PairingHIDPSlaveBarcodeReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                PairingHIDPSlaveBarcodeReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                PairingHIDPSlaveBarcodeReportObj.PageOrientation = PrintObject.Landscape ? 1 : 0;
                PairingHIDPSlaveBarcodeReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;
                PairingHIDPSlaveBarcodeReportObj.IncludeCaptions = PrintObject.BarcodeLayoutCaptions;
                string barcodePrefix = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/pairing-barcode-report-cradle/pairing-barcode-prefix");
                // The caption is taken from the hidp-slave resource section loaded during
                // Initialize.
                string barcodeTitle = PairingHIDPSlaveBarcodeReportObj.GetReportResource("pairing-barcode-report-hidp-slave/pairing-barcode-caption");

                PairingHIDPSlaveBarcodeReportObj.BarcodeData = barcodeData;
                PairingHIDPSlaveBarcodeReportObj.BarcodeTypeSelection = BarcodeTypes.PAIRINGHIDPSLAVEBARCODE;
                PairingHIDPSlaveBarcodeReportObj.Caption = barcodeTitle;

                // The mil size chosen in the dialog is applied before generation, so the new
                // document reflects it.
                PairingHIDPSlaveBarcodeReportObj.SetMilSize(PrintObject.MilSizeListIndex);

                // If generation throws, Document stays null.
                PrintObject.Document = null;
                PrintObject.Document = PairingHIDPSlaveBarcodeReportObj.GenerateFixedDocumentReport();
            }
            catch (Exception ex)
            {
                ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Seeds PrintObject for the HID slave sheet and marks PAIRINGHIDPSLAVEBARCODE as the
        /// active kind.
        /// </summary>
        public bool InitializeHIDProfileSlavePrintDialog(string barcodeData, ref NGPrint PrintObject)
        {
            try
            {
                SingleBarcodeReportType = BarcodeTypes.PAIRINGHIDPSLAVEBARCODE;
                PairingHIDPSlaveBarcodeReportObj.InitSingleBarcodeReport();

                ResourceInfo rI = new ResourceInfo();
                PairingHIDPSlaveBarcodeReportObj.LoadReportResources(GlobalEnumerations.ReportTypes.PAIRINGHIDPSLAVEBARCODE, ref rI);
                rI.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink");
                rI.LogoBitmap = VendorInfo.GetImage("PrintLogo");
                PairingHIDPSlaveBarcodeReportObj.SetResourceInfo(rI);

                PrintObject.BarcodeLayoutCaptions = PairingHIDPSlaveBarcodeReportObj.IncludeCaptions;

                // The same cradle pairing-data setting is used here, so all four pairing dialogs
                // share one configured value.
                barcodeData = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/pairing-barcode-report-cradle/pairing-barcode-data");

                PrintObject.PairingBarcode = barcodeData;

                Dictionary<string, object> barcodeFormats = PairingHIDPSlaveBarcodeReportObj.GetBarcodeFormats();
                // A key gap or a non-milSizeInfo value throws, and the catch below returns false.
                for (int i = 0; i < barcodeFormats.Count; i++)
                {
                    PrintObject.MilSizeList.Add(((milSizeInfo)barcodeFormats[i.ToString()]).desc);
                }

                PrintObject.MilSizeListIndex = 0;

                foreach (KeyValuePair<string, PaperType> p in PairingHIDPSlaveBarcodeReportObj.GetPaperSizeList())
                {
                    PrintObject.PageSizeList.Add(p.Value.PaperName);
                }

                int printOrientation = 0;
                // The orientation falls back to portrait when parsing fails.
                Int32.TryParse(GetManager().Resources.PreferenceGet("100105"), out printOrientation);
                if (printOrientation == 1)
                {
                    PrintObject.Landscape = true;
                }
                else
                {
                    PrintObject.Landscape = false;
                }

                // When a margin does not parse, its default of 100 becomes 1.0.
                double _leftMargin = 100, _rightMargin = 100, _bottomMargin = 100, _topMargin = 100;
                double margin;
                if (double.TryParse(GetManager().Resources.PreferenceGet("100103"), out margin)) _leftMargin = margin;
                PrintObject.LeftMargin = _leftMargin / 100;

                if (double.TryParse(GetManager().Resources.PreferenceGet("100104"), out margin)) _rightMargin = margin;
                PrintObject.RightMargin = _rightMargin / 100;

                if (double.TryParse(GetManager().Resources.PreferenceGet("100101"), out margin)) _topMargin = margin;
                PrintObject.TopMargin = _topMargin / 100;

                if (double.TryParse(GetManager().Resources.PreferenceGet("100102"), out margin)) _bottomMargin = margin;
                PrintObject.BottomMargin = _bottomMargin / 100;

                byte _paperSizeIndex = 0;
                // An index outside 0–255 fails to parse and becomes 0.
                Byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out _paperSizeIndex);
                PrintObject.PageSizeListIndex = _paperSizeIndex;

            }
            catch (Exception ex)
            {
                ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }
            return true;
        }

        #endregion

        #endregion

        #region USB COMM
        /// <summary>
        /// Regenerates the USB COMM preview from the dialog's current choices, encoding barcodeData
        /// with the USBCOMMBARCODE type.
        /// </summary>
        public bool RefreshUSBCommBarcodePrintDialog(string barcodeData, ref NGPrint PrintObject)
        {
            try
            {
                // Converts margins back to whole numbers with truncation, as in every refresh: 0.6
                // gives 60.
                USBCommBarcodeReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                USBCommBarcodeReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                USBCommBarcodeReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                USBCommBarcodeReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                USBCommBarcodeReportObj.PageOrientation = PrintObject.Landscape ? 1 : 0;
                USBCommBarcodeReportObj.PaperSizeIndex = PrintObject.PageSizeListIndex;
                USBCommBarcodeReportObj.IncludeCaptions = PrintObject.BarcodeLayoutCaptions;
                string barcodePrefix = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/single-barcode-report-USB/barcode-data");
                // This caption comes from the single-barcode USB resource section rather than the
                // pairing sections.
                string barcodeTitle = USBCommBarcodeReportObj.GetReportResource("single-barcode-report-USB/barcode-caption");

                USBCommBarcodeReportObj.BarcodeData = barcodeData;
                USBCommBarcodeReportObj.BarcodeTypeSelection = BarcodeTypes.USBCOMMBARCODE;
                USBCommBarcodeReportObj.Caption = barcodeTitle;

                // The mil index refers to the list built from this report's formats in Initialize.
                USBCommBarcodeReportObj.SetMilSize(PrintObject.MilSizeListIndex);

                // A throw during generation leaves Document null, and the method returns false.
                PrintObject.Document = null;
                PrintObject.Document = USBCommBarcodeReportObj.GenerateFixedDocumentReport();
            }
            catch (Exception ex)
            {
                ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Seeds PrintObject for the USB COMM sheet, loading USBCOMMBARCODEGENERATOR resources into
        /// the USB report object.
        /// </summary>
        public bool InitializeUSBCommBarcodePrintDialog(string barcodeData, ref NGPrint PrintObject)
        {
            try
            {
                SingleBarcodeReportType = BarcodeTypes.USBCOMMBARCODE;
                USBCommBarcodeReportObj.InitSingleBarcodeReport();

                ResourceInfo rI = new ResourceInfo();
                USBCommBarcodeReportObj.LoadReportResources(GlobalEnumerations.ReportTypes.USBCOMMBARCODEGENERATOR, ref rI);
                rI.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink");
                rI.LogoBitmap = VendorInfo.GetImage("PrintLogo");
                USBCommBarcodeReportObj.SetResourceInfo(rI);

                PrintObject.BarcodeLayoutCaptions = USBCommBarcodeReportObj.IncludeCaptions;

                // The barcode content comes from the USB barcode-data setting, not from the
                // argument or the cradle pairing setting.
                barcodeData = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/single-barcode-report-USB/barcode-data");

                PrintObject.PairingBarcode = barcodeData;

                Dictionary<string, object> barcodeFormats = USBCommBarcodeReportObj.GetBarcodeFormats();
                // Keys "0" to Count-1 are required, as in the other dialogs.
                for (int i = 0; i < barcodeFormats.Count; i++)
                {
                    PrintObject.MilSizeList.Add(((milSizeInfo)barcodeFormats[i.ToString()]).desc);
                }

                PrintObject.MilSizeListIndex = 0;

                foreach (KeyValuePair<string, PaperType> p in USBCommBarcodeReportObj.GetPaperSizeList())
                {
                    PrintObject.PageSizeList.Add(p.Value.PaperName);
                }

                int printOrientation = 0;
                // Only a stored 1 gives landscape; a failed parse leaves 0.
                Int32.TryParse(GetManager().Resources.PreferenceGet("100105"), out printOrientation);
                if (printOrientation == 1)
                {
                    PrintObject.Landscape = true;
                }
                else
                {
                    PrintObject.Landscape = false;
                }

                // A margin preference that does not parse keeps the default of 100, which becomes
                // 1.0.
                double _leftMargin = 100, _rightMargin = 100, _bottomMargin = 100, _topMargin = 100;
                double margin;
                if (double.TryParse(GetManager().Resources.PreferenceGet("100103"), out margin)) _leftMargin = margin;
                PrintObject.LeftMargin = _leftMargin / 100;

                if (double.TryParse(GetManager().Resources.PreferenceGet("100104"), out margin)) _rightMargin = margin;
                PrintObject.RightMargin = _rightMargin / 100;

                if (double.TryParse(GetManager().Resources.PreferenceGet("100101"), out margin)) _topMargin = margin;
                PrintObject.TopMargin = _topMargin / 100;

                if (double.TryParse(GetManager().Resources.PreferenceGet("100102"), out margin)) _bottomMargin = margin;
                PrintObject.BottomMargin = _bottomMargin / 100;

                byte _paperSizeIndex = 0;
                // A value that is not numeric or lies outside 0–255 leaves paper index 0.
                Byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out _paperSizeIndex);
                PrintObject.PageSizeListIndex = _paperSizeIndex;

            }
            catch (Exception ex)
            {
                // Lists and fields already filled on PrintObject before the failure remain.
                ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }
            return true;
        }
        #endregion
    }
}
