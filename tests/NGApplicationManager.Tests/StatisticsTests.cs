/*
 * Tests the statistics functions of ApplicationManager against simulated scanners and prepared
 * statistics files. StatisticsFile copies a sample file into a folder, can rewrite its text, and
 * signs .scnstc copies with Validator.AddSelfHash. OpenStatisticsFile opens such a copy through
 * GetScannerStatistics. Connect imports plug-ins, loads Scanners.xml into ScannerSimulation and
 * lists the local scanners. Tests then read, refresh, update and reset the statistics of S4308,
 * changing its values with SetOnScanner in between, and Values flattens a StatScanner to id and
 * display value so whole sets can be compared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NGApplicationManager.Properties;
using NGScannerCommunication;
using NGSolutionGlobals;
using NGStatistics;
using NGValidator;
using Xunit;
using static NGSolutionGlobals.GlobalEnumerations;

namespace NGApplicationManager.Tests
{
    public class StatisticsTests
    {
        private readonly ApplicationManager manager = TestEnvironment.Manager;

        private static string DataFile(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Statistics", name);
        }

        /// <summary>
        /// Data/Statistics/DS4308.scnstc (three statistics) as SaveScannerStatistics writes it, a .scnstc with its self-hash
        /// (SaveScannerStatistics names WPF encoders, so Mono cannot run it); change alters the text before it is signed.
        /// </summary>
        private static string StatisticsFile(string folder, string name, Func<string, string> change = null)
        {
            // The DS4308-1 plug-in is imported because opening the file matches its model to a
            // plug-in; a model with none gives STATISTICS_NOT_SUPPORTED.
            TestEnvironment.ImportPlugin("DS4308-1.scnplg");
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, name);
            // change runs on the text before signing, so the hash covers the altered content and
            // the file stays valid; a null change keeps the text as it is.
            File.WriteAllText(file, (change ?? (text => text))(File.ReadAllText(DataFile("DS4308.scnstc"))));
            // Only .scnstc names get a self-hash; .stgstc and .txt copies are written unsigned.
            if (name.EndsWith(".scnstc"))
            {
                Validator.AddSelfHash(file);
            }
            return file;
        }

        private static StatScanner OpenStatisticsFile()
        {
            StatScanner scanner;
            Assert.Equal(ScannerObjectStates.SUCCESS, TestEnvironment.Manager.GetScannerStatistics(StatisticsFile(TestEnvironment.Root, "F4308.scnstc"), out scanner));
            return scanner;
        }

        /// <summary>
        /// Connects the scanners of Data/Statistics/Scanners.xml: DS4308 (plug-in with METRICS, statistics), LS2208 (none),
        /// MP6000 (plug-in without METRICS, answers 15002), DS9999 (no plug-in, answers 30030).
        /// </summary>
        private List<RSMScanner> Connect()
        {
            foreach (string plugin in new[] { "DS4308-1.scnplg", "LS2208.scnplg", "MP6000.scnplg" })
            {
                TestEnvironment.ImportPlugin(plugin);
            }
            ScannerSimulation.Load(DataFile("Scanners.xml"));
            // The list follows the order in Scanners.xml, so index 0 is DS4308 and index 1 LS2208,
            // which later tests rely on.
            return manager.RSMControl.GetLocalScanners();
        }

        private StatScanner ConnectedStatistics()
        {
            StatScanner scanner;
            Assert.Equal(ScannerObjectStates.SUCCESS, manager.GetScannerStatistics(Connect()[0], out scanner));
            return scanner;
        }

        private static void SetOnScanner(string id, string value)
        {
            // Single throws unless exactly one simulated scanner has serial S4308; the new
            // attribute value is what the next read from that scanner returns.
            ScannerSimulation.Scanners.Single(s => s.Serial == "S4308").Attributes[id].Value = value;
        }

        private static Dictionary<string, object> Values(StatScanner scanner)
        {
            // DisplayValue keeps counters as long and durations as formatted strings, so expected
            // dictionaries mix 12L with text such as 01:01:40.
            return scanner.Statistics.ToDictionary(s => s.Key, s => s.Value.DisplayValue);
        }

        [Fact]
        public void DefinitionsAreThoseOfTheDefinitionFile()
        {
            XElement definitionFile = XElement.Load(Path.Combine(Paths.ResourceFilePath, "STAT", "STATDataDef.xml"));
            Dictionary<string, StatGroup> groups = new Dictionary<string, StatGroup>();

            Dictionary<string, List<StatDefinitionItem>> definitions = manager.GetAllDefinitions(groups);

            // Groups come back in file order as id and name; for each group both GetAllDefinitions
            // and GetStatisticsDefinitions must give the same stats, in file order.
            Assert.Equal(definitionFile.Elements("group").Select(g => (string)g.Attribute("id") + "=" + (string)g.Attribute("name")), groups.Values.Select(g => g.ID + "=" + g.Name));
            foreach (XElement group in definitionFile.Elements("group"))
            {
                // no registry value asks for the statistics the firmware does not count
                IEnumerable<string> expected = group.Elements("stat").Where(s => (string)s.Attribute("instrumented") != "false")
                    .Select(s => string.Join("|", s.Attribute("id").Value, s.Attribute("name").Value, s.Attribute("datatype").Value, (string)s.Attribute("reset") == "true", (string)s.Attribute("image")));
                Func<StatDefinitionItem, string> actual = d => string.Join("|", d.ID, d.Name, d.DataType, d.IsResettable, d.ImageID);
                Assert.Equal(expected, definitions[(string)group.Attribute("id")].Select(actual));
                Assert.Equal(expected, manager.GetStatisticsDefinitions((string)group.Attribute("id")).Select(actual));
            }
        }

        [Fact]
        public void StatisticsFileOpensWithItsScannerAndValues()
        {
            StatScanner scanner = OpenStatisticsFile();

            Assert.Equal(new[] { "DS4308-SR00007ZZWW", "F4308", "PAAAJS00-001-R00", "Line1", "10-Jan-2015", "After the first shift", "DS4308" },
                         new[] { scanner.Model, scanner.SerialNumber, scanner.Firmware, scanner.ConfigName, scanner.DateOfManu, scanner.Notes, scanner.Plugin.Family });
            Assert.Equal(new DateTime(2024, 2, 1, 10, 20, 30), scanner.TimeStamp);
            Assert.True(scanner.IsMetricsSupported);
            Assert.Equal(new Dictionary<string, object> { { "15002", 12L }, { "30030", 1500L }, { "30036", "01:01:40" } }, Values(scanner));
            Assert.Equal(new[] { "Power-ups", "Good decodes", "Downtime" }, scanner.Statistics.Values.Select(s => s.Name));
        }

        [Theory]
        [InlineData("missing", ScannerObjectStates.FILE_NOT_AVAILABLE)]
        [InlineData("changed", ScannerObjectStates.INVALID_FILE)]
        [InlineData("no plug-in", ScannerObjectStates.STATISTICS_NOT_SUPPORTED)]
        public void StatisticsFileThatCannotBeOpened(string fault, ScannerObjectStates expected)
        {
            string folder = Path.Combine(TestEnvironment.Root, "StatFaults");
            string file = Path.Combine(folder, "none.scnstc");
            if (fault != "missing")
            {
                // For no plug-in the model is renamed before signing, so the file is intact but
                // names a model with no plug-in.
                file = StatisticsFile(folder, fault + ".scnstc", text => fault == "no plug-in" ? text.Replace("DS4308-SR00007ZZWW", "DS9999-XX") : text);
            }
            if (fault == "changed")
            {
                // For changed the text is edited after signing, so the self-hash no longer
                // matches.
                File.WriteAllText(file, File.ReadAllText(file).Replace("1500", "9999"));
            }
            StatScanner scanner;

            Assert.Equal(expected, manager.GetScannerStatistics(file, out scanner));
        }

        [Fact]
        public void StatisticsFilesOfAFolderAndItsStagingFoldersAreListed()
        {
            string folder = Path.Combine(TestEnvironment.Root, "StatFolder");
            StatisticsFile(folder, "A.scnstc");
            // Copies in the two staging subfolders with the .stgstc extension are listed too,
            // while D.txt is not; every copy names serial F4308, so three items means three files.
            StatisticsFile(folder + GlobalConstants.STAGING_FLASH_DRIVE_STATISTICS_FILEPATH, "B.stgstc");
            StatisticsFile(folder + GlobalConstants.STAGING_FLASH_DRIVE_STATISTICS_FILEPATH_OLD, "C.stgstc");
            StatisticsFile(folder, "D.txt");

            List<ScannerFileItem> items = manager.GetStatFilesFromFolder(folder);

            Assert.Equal(new[] { "F4308", "F4308", "F4308" }, items.Select(i => i.SerialNumber));
        }

        [Fact]
        public void StatisticsExportToCsv()
        {
            StatScanner scanner = OpenStatisticsFile();
            string csv = Path.Combine(TestEnvironment.Root, "statistics.csv");

            Assert.Equal(IOReturnCodes.SUCCESS, manager.ExportStatisticsToCSV(scanner, csv));

            List<string> lines = File.ReadAllLines(csv).ToList();
            // Rows are located relative to the header line from the resources: the three id, name,
            // value rows follow it, then an empty line, and the printed date sits five lines below
            // it.
            int header = lines.IndexOf(NGApplicationManagerRes.IdTitleValue);
            Assert.Equal(new[] { "15002,Power-ups,12", "30030,Good decodes,1500", "30036,Downtime,01:01:40", "" }, lines.Skip(header + 1).Take(4));
            Assert.Equal(new[] { "Scanner Plug-in: " + scanner.Plugin.FullName, "Scanner Firmware: " + scanner.FirmwareDisplayName }, lines.Skip(2).Take(2));
            Assert.Contains("Time Stamp: " + scanner.TimeStamp.ToString("yyyy.MM.dd HH:mm:ss"), lines);
            Assert.StartsWith("Printed Date: " + DateTime.Now.ToString("yyyy.MM.dd"), lines[header + 5]);
            // A target in a folder that does not exist returns INVALID_PATH.
            Assert.Equal(IOReturnCodes.INVALID_PATH, manager.ExportStatisticsToCSV(scanner, Path.Combine(TestEnvironment.Root, "no-such-folder", "statistics.csv")));
        }

        [Fact]
        public void ScannersWithStatistics()
        {
            List<RSMScanner> scanners = Connect();

            // Only S4308 is listed as supported online, while ScannerSupportStatistics is true for
            // DS4308, MP6000 and DS9999 and false only for LS2208.
            Assert.Equal(new[] { "S4308" }, manager.GetOnlineStatisticsSupportedScannerList().Select(s => s.SerialNumber));
            Assert.Equal(new[] { true, false, true, true }, scanners.Select(manager.ScannerSupportStatistics));
        }

        [Fact]
        public void StatisticsOfAConnectedScannerAreReadRefreshedAndUpdated()
        {
            StatScanner scanner = ConnectedStatistics();

            Assert.True(scanner.IsMetricsSupported);
            Assert.Equal("DS4308", scanner.Plugin.Family);
            // 30038 is not counted by the firmware: left out
            Assert.Equal(new Dictionary<string, object> { { "15002", 12L }, { "15003", "1.01:01:01" }, { "30030", 1500L }, { "30031", 1520L }, { "30032", 480L }, { "30034", "Code 128" }, { "30036", "01:01:40" } }, Values(scanner));
            SetOnScanner("30030", "1501");
            // Refresh and Update are each checked right after their own change on the scanner, so
            // each result shows a freshly fetched value.
            Assert.Equal(ScannerObjectStates.SUCCESS, manager.RefreshScannerStatistics(ref scanner));
            Assert.Equal(1501L, scanner.Statistics["30030"].CurrentValue);
            SetOnScanner("30030", "1502");
            Assert.Equal(ScannerObjectStates.SUCCESS, manager.UpdateScannerStatistics(ref scanner));
            Assert.Equal(1502L, scanner.Statistics["30030"].CurrentValue);
        }

        [Fact]
        public void ResetSetsTheResettableStatisticsToZero()
        {
            StatScanner scanner = ConnectedStatistics();

            // Resetting the decode group zeroes 30030, 30031 and 30032 only; ResetAllStatistics
            // then also zeroes 15002 and 30036, while 15003 and 30034 keep their values.
            Assert.True(manager.ResetStatistics(ref scanner, "decode"));
            manager.RefreshScannerStatistics(ref scanner);
            Assert.Equal(new Dictionary<string, object> { { "15002", 12L }, { "15003", "1.01:01:01" }, { "30030", 0L }, { "30031", 0L }, { "30032", 0L }, { "30034", "Code 128" }, { "30036", "01:01:40" } }, Values(scanner));
            Assert.True(manager.ResetAllStatistics(ref scanner));
            manager.RefreshScannerStatistics(ref scanner);
            Assert.Equal(new Dictionary<string, object> { { "15002", 0L }, { "15003", "1.01:01:01" }, { "30030", 0L }, { "30031", 0L }, { "30032", 0L }, { "30034", "Code 128" }, { "30036", "00:00:00" } }, Values(scanner));
        }

        [Fact]
        public void ScannerWithoutStatistics()
        {
            StatScanner scanner;

            // For LS2208 the call still fills scanner with an empty object without metrics, and
            // refreshing that object reports NULL_POINTER_EXCEPTION.
            Assert.Equal(ScannerObjectStates.STATISTICS_NOT_SUPPORTED, manager.GetScannerStatistics(Connect()[1], out scanner));
            Assert.False(scanner.IsMetricsSupported);
            Assert.Empty(scanner.Statistics);
            Assert.Equal(ScannerObjectStates.NULL_POINTER_EXCEPTION, manager.RefreshScannerStatistics(ref scanner));
        }

        [Fact]
        public void SlowestDecodeImageIsFetchedAndCleanedUp()
        {
            StatScanner scanner = ConnectedStatistics();

            manager.GetSlowestDecodeImage(ref scanner, "30032");

            // The image is saved under Paths.Temp in a file named after the serial and the
            // statistic id; Single requires exactly one such file.
            string image = Directory.GetFiles(Paths.Temp, "S4308_30032*", SearchOption.AllDirectories).Single();
            Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 }, File.ReadAllBytes(image));
            // CleanTempImages removes the fetched image again.
            manager.CleanTempImages();
            Assert.False(File.Exists(image));
        }
    }
}
