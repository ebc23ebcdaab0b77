/*
 * Tests that the reporter produces correct barcode sheets, parameter summaries and SMS reports
 * from scanner configurations. Each test sets up the manager's report object, saves it to a fresh
 * RTF file and then checks the file. Barcode tests go further: they pull every PNG picture out of
 * the RTF and decode it with ZXing, so the assertions compare the data a scanner would actually
 * read. All tests share the single ApplicationManager in TestEnvironment, so each helper
 * re-initialises the report object it uses before filling it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Text.RegularExpressions;
using NGReporter;
using NGSolutionGlobals;
using Xunit;
using ZXing;

namespace NGApplicationManager.Tests
{
    public class ReportTests
    {
        /// <summary>
        /// The one manager every test shares; its report objects keep their state from one test to
        /// the next.
        /// </summary>
        private static ApplicationManager Manager
        {
            get { return TestEnvironment.Manager; }
        }

        /// <summary>
        /// A new configuration of Data/Reports/DS9900.scnplg with some settings changed, a read-only one among them.
        /// </summary>
        private static Scanner ChangedConfiguration()
        {
            // The configuration name and six changed values differ from the plug-in defaults, so
            // the changed-only reports have something to list. Parameter 20012 is the read-only
            // one and must never appear in a barcode.
            Scanner scanner = Manager.GetScanner(TestEnvironment.ImportPlugin("../Reports/DS9900.scnplg"));
            scanner.ConfigName = "Checkout";
            scanner.RawParameterDictionary["1"].SetCurrentValue("0");
            scanner.RawParameterDictionary["616"].SetCurrentValue("SCANNER1");
            scanner.RawParameterDictionary["136"].SetCurrentValue("300");
            scanner.RawParameterDictionary["500"].SetCurrentValue("0x41 0x42");
            scanner.RawParameterDictionary["669"].SetCurrentValue("5");
            scanner.RawParameterDictionary["20012"].SetCurrentValue("X");
            return scanner;
        }

        /// <summary>
        /// The programming barcodes of the configuration in the given barcode type, saved as the print dialog saves them.
        /// </summary>
        private static List<string> SavedBarcodes(Scanner scanner, int barcodeType, Action<BarcodeReport> layout)
        {
            // The manager's own report object is used so that SaveBarcodeReport prints this setup
            // and not a copy.
            BarcodeReport report = Manager.BarcodeReportObj;
            // InitBarcodeReport resets what an earlier test left behind. The layout callback runs
            // after it, so the flags the callback sets survive the reset.
            report.InitBarcodeReport();
            // Loads the list of parameters that always get a barcode, even when unchanged. The
            // expected cable-type barcode in the tests comes from this list.
            ParamBarcodes.LoadMandatoryParamList(Manager.Resources.GetSettingXML("/appconfig/settings/reporter"), "/reporter/mandatory-params/cable-type");
            // Parameter 616 is moved behind all the others. This is why the friendly-name barcode
            // comes last in the expected lists.
            report.AppendLastParamBarcodes = new List<string> { "616" };
            layout(report);
            report.SetBarcodeInfo(scanner, barcodeType);
            string file = NewFile(".rtf");
            Manager.SaveBarcodeReport(file, barcodeType);
            // The saved RTF is the only output checked, so the barcodes are judged exactly as they
            // would be printed.
            return Barcodes(File.ReadAllText(file));
        }

        private static string NewFile(string name)
        {
            string folder = Path.Combine(TestEnvironment.Root, "Reports");
            Directory.CreateDirectory(folder);
            // A GUID name keeps files from different tests and runs from overwriting one another.
            return Path.Combine(folder, Guid.NewGuid().ToString("N") + name);
        }

        /// <summary>
        /// The data of every barcode picture in an RTF file, in order.
        /// </summary>
        private static List<string> Barcodes(string rtf)
        {
            List<string> barcodes = new List<string>();
            BarcodeReader reader = new BarcodeReader();
            reader.Options.TryHarder = true;
            // Each match is one embedded PNG: the hex digits after the \pngblip header line, up to
            // the closing brace. Line breaks inside the hex are captured too and stripped on the
            // next line.
            foreach (Match picture in Regex.Matches(rtf, @"\\pngblip[^\n]*\n([0-9a-f\r\n]+)\}"))
            {
                string hex = Regex.Replace(picture.Groups[1].Value, @"\s", "");
                // Two hex digits make one byte. If the digit count is odd, the last digit is
                // dropped by the integer division.
                byte[] png = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();
                using (Bitmap bitmap = new Bitmap(new MemoryStream(png)))
                {
                    Result result = reader.Decode(bitmap);
                    // A picture ZXing cannot read adds null rather than being skipped, so the
                    // positions in the list still line up with the pictures.
                    barcodes.Add(result == null ? null : result.Text);
                }
            }
            return barcodes;
        }

        [Fact]
        public void ProgrammingBarcodesCarryTheChangedAndMandatoryParametersWithTheMovedOnesLast()
        {
            // Barcode type 2 is used here and 0 in the Code 128 test; the packing limit is only
            // set in the Code 128 test.
            List<string> barcodes = SavedBarcodes(ChangedConfiguration(), 2, report =>
            {
                report.OnlyChangedParams = true;
                report.CableConnectionReport = false;
                report.ImageSettingsReport = false;
            });

            // ID and length in four hex digits each, then the value: UPC-A 0, cable type 0 (mandatory), timeout 300
            // as a word, prefix 'AB', brightness 5, then the friendly name moved to the end; never the read-only firmware
            Assert.Equal(new[] { "0001000100" + "07D0000100" + "00880002012C" + "01F400024142" + "029D000105" + "026800085343414E4E455231" }, barcodes);
        }

        /// <summary>
        /// With changed-only off, each special layout keeps just its own parameter: the image
        /// report keeps brightness (0x029D = 669), and the cable report keeps the mandatory cable
        /// type.
        /// </summary>
        [Theory]
        [InlineData(true, false, "029D000105")]
        [InlineData(false, true, "07D0000100")]
        public void ImageSettingsAndCableReportsKeepTheirOwnParameters(bool imageSettings, bool cableConnection, string only)
        {
            List<string> barcodes = SavedBarcodes(ChangedConfiguration(), 2, report =>
            {
                report.OnlyChangedParams = false;
                report.ImageSettingsReport = imageSettings;
                report.CableConnectionReport = cableConnection;
            });

            Assert.Equal(new[] { only }, barcodes);
        }

        /// <summary>
        /// Max1DChars 20 caps each barcode at 20 characters, and parameters are packed together
        /// until the next one would not fit. For example, UPC-A plus cable type is 10+10 = 20
        /// characters, so they share one barcode. Timeout (12 characters) plus prefix (12) would be
        /// 24, so they split. The 24-character friendly name is cut into 20 characters plus "5231".
        /// </summary>
        [Fact]
        public void Code128BarcodesStayWithinTheirLengthBetweenTheSpecialBarcodes()
        {
            List<string> barcodes = SavedBarcodes(ChangedConfiguration(), 0, report =>
            {
                report.OnlyChangedParams = true;
                report.CableConnectionReport = false;
                report.ImageSettingsReport = false;
                report.Max1DChars = 20;
                report.DisplayEnableDisableParamBarcodes = true;
                report.FirstBarcodeEnableReading = true;
                report.LastBarcodeDisableReading = true;
                report.StartsWithSetDefaults = true;
                report.DefaultType = GlobalEnumerations.BarcodeProgrammingDefaultTypes.RestoreFromSFDD;
            });

            // enable parameter scanning, restore custom defaults, the parameters packed into 20 characters (the friendly
            // name's 24 continue in the next barcode), disable parameter scanning
            Assert.Equal(new[] { "00EC000101", "FFFF000101", "000100010007D0000100", "00880002012C", "01F400024142", "029D000105",
                "026800085343414E4E45", "5231", "00EC000100" }, barcodes);
        }

        [Theory]
        [InlineData(GlobalEnumerations.ReportTypes.SPCIBarcodeReport, "RS-232 (SPCI) host barcode")]
        [InlineData(GlobalEnumerations.ReportTypes.DefaultsBarcodeReport, "Set defaults barcode")]
        [InlineData(GlobalEnumerations.ReportTypes.RebootScannerBarcodeReport, "Reboot scanner barcode")]
        public void SingleBarcodeSheetIsDispatchedRenderedAndSaved(GlobalEnumerations.ReportTypes reportType, string caption)
        {
            NGPrint print = new NGPrint();
            // Casting the report type into the data gives each InlineData case different barcode
            // content.
            string data = "SHEET-" + (int)reportType;
            string file = NewFile(".rtf");

            // Initialize, then Refresh, then Save is the order the print dialog follows.
            // SaveSingleBarcodeReport takes no report type, so it saves whatever sheet was set up
            // last.
            Manager.InitializeSingleBarcodeReport(reportType, data, ref print);
            Manager.RefreshSingleBarcodeReport(reportType, data, ref print);
            Manager.SaveSingleBarcodeReport(file);

            Assert.Equal(data, print.PairingBarcode);
            // The page and mil-size lists are filled by the initialisation, and the mil size
            // defaults to the entry named Default.
            Assert.Equal(new[] { "Letter", "A4" }, print.PageSizeList);
            Assert.Equal("Default", print.MilSizeList[print.MilSizeListIndex]);
            string rtf = File.ReadAllText(file);
            Assert.Contains(caption, rtf);
            // Exactly one decodable barcode is expected on the sheet, and it must carry the data
            // that was passed in.
            Assert.Equal(new[] { data }, Barcodes(rtf));
        }
        [Theory]
        [InlineData("DS4308-2.scnplg", true)]
        [InlineData("../Reports/DS9900.scnplg", true)]
        [InlineData("DS8178.scnplg", false)]
        public void TwoDimensionalBarcodesAreSupportedExactlyWithDataMatrixOrPdf417(string plugin, bool supported)
        {
            // DS4308-2 offers Data Matrix and PDF417, DS9900 PDF417 beside Code 128, DS8178 Code 128 only
            Assert.Equal(supported, Manager.Is2DBarcodeTypeSupported(Manager.GetScanner(TestEnvironment.ImportPlugin(plugin))));
        }

        /// <summary>
        /// Both files come from one SetParamInfo call. Only OnlyChangedParams is switched between
        /// the two saves, so the difference between them is due to that flag alone.
        /// </summary>
        [Fact]
        public void SummaryListsEveryParameterOrOnlyTheChangedOnes()
        {
            Scanner scanner = ChangedConfiguration();
            SummaryReport report = new SummaryReport();
            report.InitSummaryReport();
            // Notes holds braces on purpose: RTF uses braces as group delimiters, so the output
            // must escape them as \{ and \}.
            report.SetSummaryInfo(new SummaryReportInfo { ScannerName = scanner.Family, ConfigFileName = scanner.ConfigName, Notes = "Lane {4}" });
            report.SetParamInfo(scanner);
            string all = NewFile(".rtf");
            string changed = NewFile(".rtf");
            report.SaveRTFReport(all);
            report.OnlyChangedParams = true;
            report.SaveRTFReport(changed);

            foreach (string rtf in new[] { File.ReadAllText(all), File.ReadAllText(changed) })
            {
                Assert.Contains(@"\b\fs32 Parameter Summary", rtf);
                Assert.Contains(@"{DS9900}\cell", rtf);
                Assert.Contains(@"{Checkout}\cell", rtf);
                Assert.Contains(@"\b\fs26 Symbologies", rtf);
                // The UPC-A row shows the changed value (Disable) next to its default (Enable).
                Assert.Contains(@"{UPC-A}\cell {Disable}\cell {Enable}\cell", rtf);
                Assert.Contains(@"Lane \{4\}", rtf);
            }
            Assert.Contains(@"{Code 128}\cell {Enable}\cell {Enable}\cell", File.ReadAllText(all));
            Assert.DoesNotContain("Code 128", File.ReadAllText(changed));
            // Cable type is mandatory in the programming barcodes, but the changed-only summary
            // still leaves it out.
            Assert.DoesNotContain("Cable Type", File.ReadAllText(changed));
        }

        [Fact]
        public void SMSReportRendersThePackageViewAndSavesIt()
        {
            SMSPackage package = Manager.GetSMSPackage();
            package.Rules[0].Plugin = TestEnvironment.ImportPlugin("DS4308-1.scnplg");
            package.EnableLogging = true;
            Scanner scanner = Manager.GetSMSScannerDOM(package);
            // SMSReportObj is a non-public field. It is fetched by reflection so that
            // SaveSMSReport saves the very object filled here.
            SMSReport report = (SMSReport)typeof(ApplicationManager).GetField("SMSReportObj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Manager);
            report.InitSMSReport();
            report.SetParamInfo(scanner);
            string file = NewFile(".rtf");

            Manager.SaveSMSReport(file);

            string rtf = File.ReadAllText(file);
            Assert.Contains(package.Rules[0].Plugin.Models[0], rtf);
            // Backslashes in the log path are doubled because RTF escapes a literal backslash that
            // way.
            Assert.Contains(package.LogPath.Replace(@"\", @"\\"), rtf);
        }

        [Fact]
        public void SheetsTheSaveHasNoCaseForLeaveNothingToSave()
        {
            // A defaults sheet is set up first. A later sample-barcode sheet then replaces it as
            // the last one initialised.
            NGPrint print = new NGPrint();
            Manager.InitializeSingleBarcodeReport(GlobalEnumerations.ReportTypes.DefaultsBarcodeReport, "DEFAULTS", ref print);
            print = new NGPrint();
            Manager.InitializeSingleBarcodeReport(GlobalEnumerations.ReportTypes.SampleBarcode, "SAMPLE", ref print);
            Manager.RefreshSingleBarcodeReport(GlobalEnumerations.ReportTypes.SampleBarcode, "SAMPLE", ref print);
            string file = NewFile(".rtf");

            Manager.SaveSingleBarcodeReport(file);

            // After a sample-barcode sheet, the save writes no file at all, even though an earlier
            // sheet could have been saved.
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void EverySheetFindsItsTitlesAndCaptions()
        {
            Assert.NotNull(Manager); // the start points the reporter at its data file
            SingleBarcodeReport report = new SingleBarcodeReport();
            foreach (string path in new[] { "pairing-barcode-report-host/pairing-barcode-caption", "pairing-barcode-report-cradle/pairing-barcode-caption",
                "pairing-barcode-report-spp-master/pairing-barcode-caption", "pairing-barcode-report-spp-master/pairing-barcode-profile-caption",
                "pairing-barcode-report-spp-slave/pairing-barcode-caption", "pairing-barcode-report-hidp-slave/pairing-barcode-caption",
                "single-barcode-report-trigger-barcode/trigger-barcode-caption", "single-barcode-report-trigger-barcode-MDF/trigger-barcode-caption",
                "single-barcode-report-USB/barcode-caption", "single-barcode-report-SPCI/barcode-caption", "single-barcode-report-defaults/barcode-caption",
                "single-barcode-report-reboot/barcode-caption", "sms-loading-instructions/barcode-caption", "sample-barcode/barcode-caption",
                "mode-change-barcode/barcode-caption", "factory-mode-barcode/barcode-caption" })
            {
                // Each caption path must resolve to non-empty text in the reporter's resource
                // data.
                Assert.NotEqual("", report.GetReportResource(path));
            }
            // the report types whose resources the sheets load
            foreach (string reportType in new[] { "USBCOMMBarcodeReport", "PairingBarcodeReport", "CradlePairingBarcodeReport", "SERIALPROFILEMASTERBARCODE",
                "SERIALPROFILESLAVEBARCODE", "PAIRINGCRADLEBARCODE", "PAIRINGHIDPSLAVEBARCODE", "TRIGGERBARCODEADF", "TRIGGERBARCODHHP", "USBCOMMBARCODEGENERATOR",
                "SPCIBarcodeReport", "DefaultsBarcodeReport", "RebootScannerBarcodeReport", "SMSLoadingInstructions", "SampleBarcode", "ModeChangeBarcodeReport",
                "FactoryMode_MDFreport", "BiopticFlashDriveChecklist", "ScanVaultFlashDriveChecklist" })
            {
                ResourceInfo resources = new ResourceInfo();
                // Enum.Parse throws on a name that is not a ReportTypes member, so each string
                // must match a member exactly.
                report.LoadReportResources((GlobalEnumerations.ReportTypes)Enum.Parse(typeof(GlobalEnumerations.ReportTypes), reportType), ref resources);
                // The title array needs at least 11 entries with a non-empty first one; the report
                // type is passed as the failure message.
                Assert.True(resources.title.Length >= 11 && resources.title[0] != "", reportType);
            }
        }
    }
}
