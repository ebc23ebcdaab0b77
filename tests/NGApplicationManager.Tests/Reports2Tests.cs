using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using NGReporter;
using NGSolutionGlobals;
using Xunit;

namespace NGApplicationManager.Tests
{
    /// <summary>
    /// The staging, data-view, parsing, bi-optic and statistics reports. Their print dialogs render through WPF,
    /// which Mono lacks, so each test fills the manager's report object as the dialog's Initialize and Refresh do,
    /// then saves through the manager.
    /// </summary>
    public class Reports2Tests
    {
        private static ApplicationManager Manager
        {
            get { return TestEnvironment.Manager; }
        }

        private static T ManagerReport<T>(string field)
        {
            return (T)typeof(ApplicationManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Manager);
        }

        private static string NewFile(string extension)
        {
            string folder = Path.Combine(TestEnvironment.Root, "Reports2");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, Guid.NewGuid().ToString("N") + extension);
        }

        private static string Saved(Action<string> save, string extension)
        {
            string file = NewFile(extension);
            save(file);
            return File.ReadAllText(file);
        }

        [Fact]
        public void DataViewSavesOneRowPerScanWithTheControlCharactersNamedWhenAsked()
        {
            DataViewReport report = ManagerReport<DataViewReport>("DataViewReportObj");
            report.InitDataViewReport();
            DataViewReportInfo info = report.GetDataReportViewInfo();
            info.ModelNumber = "DS3678-SR3U4212ZZR";
            info.TotalScans = 3;
            info.DataVieItemList.Clear();
            info.DataVieItemList.Add(new DataViewInfo { ItemTime = "10:00:01", ItemType = "0x03", ItemTypeDesc = "Code 128", ItemLength = "6", ItemMode = "HID", SanDataOutput = "ABC123\r", RawData = "ABC123" });
            info.DataVieItemList.Add(new DataViewInfo { ItemTime = "10:00:02", ItemType = "0x1B", ItemTypeDesc = "QR Code", ItemLength = "5", ItemMode = "HID", SanDataOutput = "a,\"b\"", RawData = "a,\"b\"" });
            info.DataVieItemList.Add(new DataViewInfo { ItemTime = "10:00:03", ItemType = "0x01", ItemTypeDesc = "UPC-A", ItemLength = "12", ItemMode = "SNAPI", SanDataOutput = "0123\t4567890", RawData = "01234567890" });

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
            Assert.Contains("\"ABC123\r\",ABC123", plain);
            Assert.Contains(@"\b\fs32 Data View Report", rtf);
            Assert.Contains(@"{Scans}\cell {3}\cell", rtf);
            Assert.Contains(@"{10:00:03}\cell {0x01}\cell {UPC-A}\cell", rtf);
        }

        [Fact]
        public void DLParsingReportNamesThePlugInAndListsTheRulesWithTheirActions()
        {
            Scanner scanner = Manager.GetScanner(TestEnvironment.ImportPlugin("../Codecs/DS3678.scnplg"));
            scanner.DLParsingParameterCat.Rules.Add(new DLParsingRule { RuleName = "Name first", Actions = { 3, 4 } });
            DLParsingReport report = ManagerReport<DLParsingReport>("DLParsingReportObj");
            report.InitDLParsingReport();
            report.SetDLParsingInfo(new DLParsingReportInfo { ScannerName = scanner.Family, PlugInName = scanner.Plugin.FullName, DLParsingRuleName = "Name first", DLParsingDateFormatSupported = true });
            report.SetParamInfo(scanner);

            string rtf = Saved(Manager.SaveDLParsingReport, ".rtf");

            Assert.Contains(@"\b\fs32 Driver's Licence Parsing Report", rtf);
            Assert.Contains(@"{Plug-in}\cell {" + scanner.Plugin.FullName + @"}\cell", rtf);
            Assert.Contains(@"{Date formats}\cell {Yes}\cell", rtf);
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
            List<UDIParsingField> fields = udi.GlobalData.UDIStandards.Single(o => o.AttributeID == "881").DataSet;
            UDIParsingField date = fields.Single(o => o.FieldValue == "17").ShallowCopy();
            date.FieldModifier = formats.DateFormats[0];
            date.Seperator = formats.DateSeperators[1];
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
            Assert.Contains(@"\b\fs26 HIBCC UDI (disabled)", rtf);
        }

        [Fact]
        public void BiOpticReportNamesThePlugInAndListsTheSettings()
        {
            Scanner scanner = Manager.GetScanner(TestEnvironment.ImportPlugin("MP6000.scnplg"));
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
        public void SaveThatCannotWriteIsLoggedAndLeavesNoFile()
        {
            string file = Path.Combine(TestEnvironment.Root, "Missing", "staging.csv");
            bool logging = ReporterUtil.LoggingEnabled;
            ReporterUtil.LoggingEnabled = true;
            try
            {
                Manager.SaveStagingReport(file);
            }
            finally
            {
                ReporterUtil.LoggingEnabled = logging;
            }

            Assert.False(File.Exists(file));
            Assert.Contains("DirectoryNotFoundException", File.ReadAllText(Path.Combine(Paths.Temp, "Reporter.log")));
        }
    }
}
