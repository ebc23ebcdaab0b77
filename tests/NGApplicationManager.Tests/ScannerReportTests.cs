/*
 * Tests the staging, scanner-list, data-view, driver's-licence and UDI parsing, bi-optic and
 * statistics reports. Each test fills a report object and saves it, and most reach the report
 * object through reflection on the manager's non-public fields and save through the manager's own
 * Save methods. Saved files are read back and checked both as CSV lines and as RTF fragments.
 * Staging data comes from a simulated pair of USB scanners plus one RS-232 row built by hand.
 * Because the manager and its report objects are shared, each test re-initialises a report before
 * filling it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using NGReporter;
using NGScannerCommunication;
using NGSolutionGlobals;
using NGStatistics;
using NGValidator;
using Xunit;

namespace NGApplicationManager.Tests
{
    /// <summary>
    /// The staging, data-view, parsing, bi-optic and statistics reports. Their print dialogs render through WPF,
    /// which Mono lacks, so each test fills the manager's report object as the dialog's Initialize and Refresh do,
    /// then saves through the manager.
    /// </summary>
    public class ScannerReportTests
    {
        private static ApplicationManager Manager
        {
            get { return TestEnvironment.Manager; }
        }

        private static T ManagerReport<T>(string field)
        {
            // GetField returns null for a name that is not a non-public instance field, and the
            // GetValue call then throws. The field names must therefore match the manager exactly.
            return (T)typeof(ApplicationManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Manager);
        }

        private static string NewFile(string extension)
        {
            string folder = Path.Combine(TestEnvironment.Root, "ScannerReports");
            Directory.CreateDirectory(folder);
            // A GUID file name keeps each saved report separate; the extension decides whether a
            // save writes CSV or RTF.
            return Path.Combine(folder, Guid.NewGuid().ToString("N") + extension);
        }

        private static string Saved(Action<string> save, string extension)
        {
            string file = NewFile(extension);
            save(file);
            return File.ReadAllText(file);
        }

        private static string Saved(Func<string, bool> save, string extension)
        {
            // Wraps a save that reports success as a bool, and fails the test unless it returns
            // true before the file is read.
            return Saved(file => Assert.True(save(file)), extension);
        }

        /// <summary>
        /// A staging session of two USB scanners (connected from Data/Reports/Staging.xml, their configuration names read
        /// off them) and one RS-232 scanner, taken as the staging dialogs take them: an RS-232 scanner has no family,
        /// host, serial number or model.
        /// </summary>
        private static StagingReportInfo StagingInfo(StagingReportBase report)
        {
            // Both DS4308 plug-ins are imported first, presumably so the simulated scanners in
            // Staging.xml have a plug-in to match; the code below reads scanner.PlugIn.Family from
            // them.
            TestEnvironment.ImportPlugin("DS4308-1.scnplg");
            TestEnvironment.ImportPlugin("DS4308-2.scnplg");
            ScannerSimulation.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Reports", "Staging.xml"));
            List<RSMScanner> usb = Manager.RSMControl.GetLocalScanners();
            SPCIScanner rs232 = new SPCIScanner { DateOfManufacture = "03Jan16", Firmware = "NBRMSAAX", ConfigName = "Serial", ConfigFileVersion = "1", Activity = "Configuration", Status = "Done" };
            // The info object comes from the report itself. Its list is cleared because the shared
            // report may still hold rows from an earlier test.
            StagingReportInfo info = report.GetStagingReportInfo();
            info.StagingScannerList.Clear();
            for (int i = 0; i < usb.Count; i++)
            {
                RSMScanner scanner = usb[i];
                // RefreshConfigName takes the scanner by reference and fills in ConfigName. It
                // must return OK, or the configuration column would be wrong.
                Assert.Equal(RSMStatus.OK, Manager.RefreshConfigName(ref scanner));
                // Host is left empty to match the staging dialogs. The first scanner is marked as
                // a finished configuration and the second as a failed firmware update, so the
                // status columns differ between rows.
                info.StagingScannerList.Add(new ScannerStagingInfo { scannerFamily = scanner.PlugIn.Family, HostName = "", serialNumber = scanner.SerialNumber, modelNumber = scanner.Model,
                    DateofManufacture = scanner.DateOfManufacture, FirmwareVersion = scanner.Firmware, ConfigFileName = scanner.ConfigName.Trim(), ConfigFileVersion = "2",
                    Activity = i == 0 ? "Configuration" : "Firmware", Status = i == 0 ? "Done" : "Failed" });
            }
            // The RS-232 row leaves family, host, serial number and model empty, as the staging
            // dialogs do for a serial scanner.
            info.StagingScannerList.Add(new ScannerStagingInfo { scannerFamily = "", HostName = "", serialNumber = "", modelNumber = "", DateofManufacture = rs232.DateOfManufacture,
                FirmwareVersion = rs232.Firmware, ConfigFileName = rs232.ConfigName, ConfigFileVersion = rs232.ConfigFileVersion, Activity = rs232.Activity, Status = rs232.Status });
            // The count is set by hand, not from the list. It matches the three rows only as long
            // as Staging.xml yields two USB scanners.
            info.scannerCnt = 3;
            report.SetStagingReportInfo(info);
            return info;
        }

        private static string[] Lines(string text)
        {
            // The trailing newline is trimmed first, so the split does not end with an empty line.
            return text.TrimEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
        }

        [Fact]
        public void StagingSessionSavesOneRowPerScannerAsCsvAndRtf()
        {
            StagingReport report = ManagerReport<StagingReport>("StagingReportObj");
            report.InitStagingReport();
            StagingReportInfo info = StagingInfo(report);
            // These values are set after SetStagingReportInfo and still appear in the RTF. The
            // test therefore relies on the report keeping this same info object.
            info.SessionStart = "10:00";
            info.SessionEnd = "10:30";
            info.errors = "1";

            string csv = Saved(Manager.SaveCSVStagingReport, ".csv");
            string rtf = Saved(Manager.SaveStagingReport, ".rtf");

            // SaveStagingReport with a .csv extension must give the same lines as the dedicated
            // CSV save.
            Assert.Equal(Lines(csv), Lines(Saved(Manager.SaveStagingReport, ".csv")));
            Assert.Equal(new[]
            {
                "Scanner family,Host,Serial number,Model,Time stamp,Date of manufacture,Date of e-programming,Firmware,Configuration,Configuration version,Activity,Status",
                "DS4308,,T4308A,DS4308-SR00007ZZWW,,01Jan16,,PAAAJS00-002-R00,Checkout,2,Configuration,Done",
                "DS4308,,T4308B,DS4308-SR00007ZZWW,,02Jan16,,PAAAJS00-001-R00,Checkout,2,Firmware,Failed",
                ",,,,,03Jan16,,NBRMSAAX,Serial,1,Configuration,Done"
            }, Lines(csv));
            Assert.Contains(@"\b\fs32 Staging Session Report", rtf);
            Assert.Contains(@"{Session end}\cell {10:30}\cell", rtf);
            Assert.Contains(@"{Errors}\cell {1}\cell", rtf);
            Assert.Contains(@"{DS4308}\cell {}\cell {T4308B}\cell", rtf);
            Assert.Contains(@"{NBRMSAAX}\cell {Serial}\cell", rtf);
        }

        [Fact]
        public void StagingScannerListsSaveOneRowPerScannerInTheirOwnColumns()
        {
            StagingScannerListReport all = ManagerReport<StagingScannerListReport>("StagingScannerListReportObj");
            StagingOnlineScannerListReport online = ManagerReport<StagingOnlineScannerListReport>("StagingOnlineScannerListReportObj");
            StagingOnlineScannerListReport offline = ManagerReport<StagingOnlineScannerListReport>("StagingOfflineScannerListReportObj");
            all.InitScannerListReport();
            online.InitScannerListReport();
            offline.InitScannerListReport();
            // Each report gets its own StagingInfo call, because each holds its own info object.
            // The filter is set only on the full list, and only that report's RTF is checked for
            // it.
            StagingInfo(all).Filter = "Status: all";
            StagingInfo(online);
            StagingInfo(offline);

            string[] allCsv = Lines(Saved(Manager.SaveCSVStagingScannerListReport, ".csv"));
            string[] onlineCsv = Lines(Saved(Manager.SaveOnlineCSVStagingScannerListReport, ".csv"));
            // The offline list has no separate CSV method; SaveOfflineStagingScannerListReport
            // writes CSV or RTF depending on the extension.
            string[] offlineCsv = Lines(Saved(Manager.SaveOfflineStagingScannerListReport, ".csv"));
            string allRtf = Saved(Manager.SaveStagingScannerListReport, ".rtf");
            string offlineRtf = Saved(Manager.SaveOfflineStagingScannerListReport, ".rtf");

            Assert.Equal(allCsv, Lines(Saved(Manager.SaveStagingScannerListReport, ".csv")));
            Assert.Equal(onlineCsv, Lines(Saved(Manager.SaveOnlineStagingScannerListReport, ".csv")));
            Assert.Equal("Scanner family,Serial number,Model,Date of manufacture,Date of e-programming,Firmware,Configuration,Configuration version,Activity,Status", allCsv[0]);
            Assert.Equal("Scanner family,Serial number,Model,Firmware,Configuration,Configuration version,Activity,Status", onlineCsv[0]);
            Assert.Equal("Scanner family,Serial number,Model,Date of manufacture,Firmware,Configuration,Configuration version,Status", offlineCsv[0]);
            // Four lines each: the header plus the two USB rows and the RS-232 row.
            Assert.Equal(new[] { 4, 4, 4 }, new[] { allCsv.Length, onlineCsv.Length, offlineCsv.Length });
            Assert.Equal("DS4308,T4308B,DS4308-SR00007ZZWW,PAAAJS00-001-R00,Checkout,2,Firmware,Failed", onlineCsv[2]);
            // Unlike the online list, the offline list keeps the date of manufacture and drops the
            // activity column.
            Assert.Equal("DS4308,T4308B,DS4308-SR00007ZZWW,02Jan16,PAAAJS00-001-R00,Checkout,2,Failed", offlineCsv[2]);
            Assert.Contains(@"\b\fs32 Staged Scanners", allRtf);
            Assert.Contains(@"{Filter}\cell {Status: all}\cell", allRtf);
            Assert.Contains(@"\b\fs32 Offline Scanners", offlineRtf);
            Assert.Equal(",,,03Jan16,NBRMSAAX,Serial,1,Done", offlineCsv[3]);
        }

        [Fact]
        public void DataViewSavesOneRowPerScanWithTheControlCharactersNamedWhenAsked()
        {
            DataViewReport report = ManagerReport<DataViewReport>("DataViewReportObj");
            report.InitDataViewReport();
            DataViewReportInfo info = report.GetDataReportViewInfo();
            info.ModelNumber = "DS3678-SR3U4212ZZR";
            info.TotalScans = 3;
            // Clearing the list drops scans left over from an earlier test on the shared report
            // object.
            info.DataVieItemList.Clear();
            info.DataVieItemList.Add(new DataViewInfo { ItemTime = "10:00:01", ItemType = "0x03", ItemTypeDesc = "Code 128", ItemLength = "6", ItemMode = "HID", SanDataOutput = "ABC123\r", RawData = "ABC123" });
            // This row's data holds a comma and quotes. CSV quotes the field and doubles each
            // inner quote, as the expected line shows.
            info.DataVieItemList.Add(new DataViewInfo { ItemTime = "10:00:02", ItemType = "0x1B", ItemTypeDesc = "QR Code", ItemLength = "5", ItemMode = "HID", SanDataOutput = "a,\"b\"", RawData = "a,\"b\"" });
            info.DataVieItemList.Add(new DataViewInfo { ItemTime = "10:00:03", ItemType = "0x01", ItemTypeDesc = "UPC-A", ItemLength = "12", ItemMode = "SNAPI", SanDataOutput = "0123\t4567890", RawData = "01234567890" });

            // With DisplaySpecialChars on, control characters are written by name: the carriage
            // return becomes <CR> and the tab becomes <HT>.
            report.DisplaySpecialChars = true;
            string named = Saved(Manager.SaveCSVDataViewReport, ".csv");
            report.DisplaySpecialChars = false;
            string plain = Saved(Manager.SaveDataViewReport, ".csv");
            string rtf = Saved(Manager.SaveDataViewReport, ".rtf");

            Assert.Equal(new[]
            {
                "Time,Type,Symbology,Length,Mode,Data,Raw data",
                "10:00:01,0x03,Code 128,6,HID,ABC123<CR>,ABC123",
                "10:00:02,0x1B,QR Code,5,HID,\"a,\"\"b\"\"\",\"a,\"\"b\"\"\"",
                "10:00:03,0x01,UPC-A,12,SNAPI,0123<HT>4567890,01234567890"
            }, named.TrimEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.None));
            // With names off, the raw carriage return stays in the data, and the field is then
            // quoted.
            Assert.Contains("\"ABC123\r\",ABC123", plain);
            Assert.Contains(@"\b\fs32 Data View Report", rtf);
            Assert.Contains(@"{Scans}\cell {3}\cell", rtf);
            Assert.Contains(@"{10:00:03}\cell {0x01}\cell {UPC-A}\cell", rtf);
        }

        [Fact]
        public void DLParsingReportNamesThePlugInAndListsTheRulesWithTheirActions()
        {
            Scanner scanner = Manager.GetScanner(TestEnvironment.ImportPlugin("../Codecs/DS3678.scnplg"));
            // The rule added here becomes row 2. Row 1 is a rule the DS3678 plug-in already has,
            // with no name and actions 1, 2.
            scanner.DLParsingParameterCat.Rules.Add(new DLParsingRule { RuleName = "Name first", Actions = { 3, 4 } });
            DLParsingReport report = ManagerReport<DLParsingReport>("DLParsingReportObj");
            report.InitDLParsingReport();
            report.SetDLParsingInfo(new DLParsingReportInfo { ScannerName = scanner.Family, PlugInName = scanner.Plugin.FullName, DLParsingRuleName = "Name first", DLParsingDateFormatSupported = true });
            report.SetParamInfo(scanner);

            string rtf = Saved(Manager.SaveDLParsingReport, ".rtf");

            Assert.Contains(@"\b\fs32 Driver's Licence Parsing Report", rtf);
            Assert.Contains(@"{Plug-in}\cell {" + scanner.Plugin.FullName + @"}\cell", rtf);
            Assert.Contains(@"{Date formats}\cell {Yes}\cell", rtf);
            // Gender options is not set in the info object, so it prints as No.
            Assert.Contains(@"{Gender options}\cell {No}\cell", rtf);
            Assert.Contains(@"{1}\cell {}\cell {1, 2}\cell", rtf);
            Assert.Contains(@"{2}\cell {Name first}\cell {3, 4}\cell", rtf);
        }

        [Fact]
        public void UDIParsingReportListsEachStandardWithItsFieldsFormatsAndSeparators()
        {
            Scanner scanner = Manager.GetScanner(TestEnvironment.ImportPlugin("../Codecs/DS3678.scnplg"));
            UDIParsingParaCat udi = scanner.UdiParameterCat;
            UDICommonFormats formats = udi.GlobalData.CommonFormats;
            // Standard 881 is the one whose fields are used below; its name prints as GS1 in the
            // report.
            List<UDIParsingField> fields = udi.GlobalData.UDIStandards.Single(o => o.AttributeID == "881").DataSet;
            // The field is shallow-copied so that setting its modifier and separator does not
            // change the shared field in the standard's data set.
            UDIParsingField date = fields.Single(o => o.FieldValue == "17").ShallowCopy();
            date.FieldModifier = formats.DateFormats[0];
            date.Seperator = formats.DateSeperators[1];
            // The first parsing standard gets three entries: field 01 unchanged, the copied date
            // field 17, and the PAUSE separator. They print as rows 1 to 3.
            udi.ParsingStandards[0].DataSet = new List<UDIParsingField> { fields.Single(o => o.FieldValue == "01"), date, formats.FieldSeperators.Single(o => o.FieldValue == "PAUSE") };
            udi.ParsingStandards[0].IsEnabled = true;
            UDIParsingReport report = ManagerReport<UDIParsingReport>("UDIParsingReportObj");
            report.InitUDIParsingReport();
            report.SetUDIParsingInfo(new UDIParsingReportInfo { PlugInName = scanner.Plugin.FullName, UDIParsingRuleName = udi.SelectedParsingStandard.Name });
            report.SetParamInfo(scanner);

            string rtf = Saved(Manager.SaveUDIParsingReport, ".rtf");

            Assert.Contains(@"{Plug-in}\cell {" + scanner.Plugin.FullName + @"}\cell", rtf);
            Assert.Contains(@"{Parsing standard}\cell {GS1}\cell", rtf);
            Assert.Contains(@"\b\fs26 GS1 UDI\b0", rtf);
            Assert.Contains(@"{1}\cell {01}\cell {}\cell {}\cell", rtf);
            Assert.Contains(@"{2}\cell {17}\cell {YYMMDD}\cell {-}\cell", rtf);
            Assert.Contains(@"{3}\cell {PAUSE 1}\cell", rtf);
            // Standards that were not enabled are still listed, with "(disabled)" after the name.
            Assert.Contains(@"\b\fs26 HIBCC UDI (disabled)", rtf);
        }

        [Fact]
        public void BiOpticReportNamesThePlugInAndListsTheSettings()
        {
            Scanner scanner = Manager.GetScanner(TestEnvironment.ImportPlugin("MP6000.scnplg"));
            // Parameter 140 is changed so the beeper-volume row shows a current value (Low) that
            // differs from its default (High).
            scanner.RawParameterDictionary["140"].SetCurrentValue("2");
            BiOpticReport report = ManagerReport<BiOpticReport>("BiOpticReportObj");
            report.InitBiOpticReport();
            report.SetBiOpticReportInfo(new BiOpticReportInfo { ScannerName = scanner.Family, PlugInName = scanner.Plugin.FullName });
            report.SetParamInfo(scanner);

            string rtf = Saved(Manager.SaveBiOpticReport, ".rtf");

            Assert.Contains(@"\b\fs32 Bi-optic Configuration Report", rtf);
            Assert.Contains(@"{Plug-in}\cell {" + scanner.Plugin.FullName + @"}\cell", rtf);
            Assert.Contains(@"{Beeper Volume}\cell {Low}\cell {High}\cell", rtf);
            Assert.Contains(@"{UPC-A}\cell {Enable}\cell {Enable}\cell", rtf);
        }

        [Fact]
        public void StatisticsReportPrintsTheScannersStatisticsGroupByGroup()
        {
            TestEnvironment.ImportPlugin("DS4308-1.scnplg");
            string file = NewFile(".scnstc");
            // The statistics file is copied to a fresh path so that adding its self-hash never
            // modifies the test data.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Reports", "Lane4.scnstc"), file);
            // The hash is added before reading, and GetScannerStatistics is expected to accept the
            // file and return SUCCESS.
            Validator.AddSelfHash(file);
            StatScanner scanner;
            Assert.Equal(GlobalEnumerations.ScannerObjectStates.SUCCESS, Manager.GetScannerStatistics(file, out scanner));
            StatisticsReport report = ManagerReport<StatisticsReport>("StatisticsReportObj");
            report.InitStatisticsReport();
            StatisticsReportInfo info = new StatisticsReportInfo { ScannerName = scanner.Model, SerialNumber = scanner.SerialNumber, ModelNumber = scanner.Model,
                DateOfManu = scanner.DateOfManu, PlugInName = scanner.Plugin.FullName, Notes = scanner.Notes, IsFullReport = true };
            report.SetStatisticsInfo(info);
            report.SetParamInfo(scanner);

            // These saves go straight through the report object, not through the manager.
            string full = Saved(report.SaveRTFReport, ".rtf");
            info.IsFullReport = false;
            // With a partial report, ExpList picks the groups to print. "decode" keeps the
            // Decoding group and leaves out Usage.
            info.ExpList = new List<string> { "decode" };
            string decoding = Saved(report.SaveRTFReport, ".rtf");

            Assert.Contains(@"\b\fs32 Scanner Statistics", full);
            Assert.Contains(@"{Serial number}\cell {L4308}\cell", full);
            Assert.Contains(@"{Date of manufacture}\cell {12-Mar-2016}\cell", full);
            Assert.Contains(@"\b\fs26 Usage\b0", full);
            Assert.Contains(@"{15002}\cell {Power-ups}\cell {4}\cell", full);
            Assert.Contains(@"{15003}\cell {Time in service}\cell {02:00:00}\cell", full);
            Assert.Contains(@"\b\fs26 Decoding\b0", full);
            Assert.Contains(@"{30030}\cell {Good decodes}\cell {310}\cell", full);
            // The full report still has no Events section.
            Assert.DoesNotContain("Events", full);
            Assert.Contains("Lane 4 after the morning", full);
            Assert.DoesNotContain("Usage", decoding);
            Assert.Contains(@"{30030}\cell {Good decodes}\cell {310}\cell", decoding);
        }

        [Fact]
        public void SaveThatCannotWriteIsLoggedAndLeavesNoFile()
        {
            // The Missing folder is never created, so every save fails for lack of a directory.
            string file = Path.Combine(TestEnvironment.Root, "Missing", "staging.csv");
            bool logging = ReporterUtil.LoggingEnabled;
            // LoggingEnabled is static and shared. It is turned on only for these saves and put
            // back in the finally block, so other tests see the value they started with.
            ReporterUtil.LoggingEnabled = true;
            try
            {
                Assert.False(Manager.SaveStagingReport(file));
                Assert.False(Manager.SaveStagingScannerListReport(file));
                Assert.False(Manager.SaveOnlineStagingScannerListReport(file));
                Assert.False(Manager.SaveOfflineStagingScannerListReport(file));
            }
            finally
            {
                ReporterUtil.LoggingEnabled = logging;
            }

            Assert.False(File.Exists(file));
            // Each failed save returns false instead of throwing, and the exception type is
            // written to Reporter.log in the temp folder.
            Assert.Contains("DirectoryNotFoundException", File.ReadAllText(Path.Combine(Paths.Temp, "Reporter.log")));
        }
    }
}
