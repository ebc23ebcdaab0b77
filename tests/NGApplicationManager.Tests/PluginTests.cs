/*
 * Tests the plug-in library behind ApplicationManager. This covers importing .scnplg files through
 * the manager and through PluginManager, and looking up plug-in versions by model and firmware,
 * including cordless and direct Bluetooth scanners. It also covers family lists, text reports,
 * building new configurations from a plug-in, and compatibility checks. Plug-in variants are made
 * by copying a file from Data/Plugins with a text replaced, then importing the copy. Tests that
 * leave such files in the library delete them and call RefreshPluginList in finally. Corruption
 * tests count FileCorruptionErrorRaised between InitPluginConfigListerners and
 * ReleasePluginConfigListeners.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Reflection.Emit;
using NGPluginManager;
using NGSolutionGlobals;
using Xunit;
using static NGSolutionGlobals.GlobalEnumerations;

namespace NGApplicationManager.Tests
{
    public class PluginTests
    {
        /// <summary>
        /// These are model strings as a connected scanner gives them; GetScannerModel(DS4308) gives
        /// the family "DS4308".
        /// </summary>
        private const string DS4308 = "DS4308-SR00007ZZWW";
        private const string DS8178 = "DS8178-SR7U2100SFW";
        private const string CR8178 = "CR8178-SC100F4WW";

        private static ApplicationManager Manager
        {
            get { return TestEnvironment.Manager; }
        }

        private static string DataFile(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Plugins", name);
        }

        private static string LibraryFile(string pluginName)
        {
            // A plug-in's library file is named after its full name with the .scnplg extension.
            return Path.Combine(Paths.ApplicationData, "Plug-ins", pluginName + ".scnplg");
        }

        /// <summary>
        /// A copy of a plug-in of Data/Plugins under the test root, with one text replaced.
        /// </summary>
        private static string PluginCopy(string name, string copyName, string oldText, string newText)
        {
            // Creates the test root if it is missing. Replace changes every occurrence of the old
            // text in the whole file.
            string copy = Path.Combine(Directory.CreateDirectory(TestEnvironment.Root).FullName, copyName);
            File.WriteAllText(copy, File.ReadAllText(DataFile(name)).Replace(oldText, newText));
            return copy;
        }

        #region Import

        [Fact]
        public void DiscontinuedPluginIsNotImported()
        {
            // LS1203 is on the discontinued list, so the import returns DiscontinuedPlugin. It
            // reports only the family as the name and adds nothing to the library.
            string file = PluginCopy("DS1001.scnplg", "LS1203.scnplg", "DS1001", "LS1203");
            string pluginName;

            Assert.Equal(IOReturnCodes.DiscontinuedPlugin, Manager.ImportPlugin(file, out pluginName));
            Assert.Equal("LS1203", pluginName);
            Assert.Empty(Manager.GetPluginList("LS1203"));
        }

        [Fact]
        public void ImportedPluginReturnsNameAndFirmwareAndIsFound()
        {
            string file = PluginCopy("DS1001.scnplg", "DS1002.scnplg", "DS1001", "DS1002");
            // The copy's text has been changed, so a hash of it is added before importing; the
            // test expects the import to succeed.
            NGValidator.Validator.AddSelfHash(file);
            string pluginName, firmwareName;

            Assert.Equal(IOReturnCodes.Success, Manager.ImportPlugin(file, out pluginName, out firmwareName));
            Assert.Equal("DS1002-GENERIC-R0001", pluginName);
            Assert.Equal("DS100200-001-R00", firmwareName);
            Assert.True(Manager.GetScannerPluginVersion(pluginName).IsAvailable);
            // Importing the same file again returns FileExist and still reports the plug-in's
            // name.
            Assert.Equal(IOReturnCodes.FileExist, Manager.ImportPlugin(file, out pluginName, out firmwareName));
            Assert.Equal("DS1002-GENERIC-R0001", pluginName);
        }

        [Fact]
        public void ImportRefusesAnOlderSchemaACorruptFirmwareAndAnInstalledVersion()
        {
            ScannerPlugInVersion installed = TestEnvironment.ImportPlugin("LS2208.scnplg");
            PluginManager plugins = PluginManager.GetPluginManager();
            string pluginName = null;
            // Changes both the schema version and the family. The import is refused with
            // ErrorVersionCheckFailed, the plug-in is named under the new family, and nothing is
            // added.
            string olderSchema = PluginCopy("MP6000.scnplg", "MP6000-old.scnplg", "schema-version=\"1.0\" family=\"MP6000\"", "schema-version=\"0.9\" family=\"MP6099\"");
            // Changes one encoded value in the plug-in; importing it is expected to throw
            // FileLoadError.
            string corruptFirmware = PluginCopy("DS4308-1.scnplg", "DS4308-bad.scnplg", "UEFBQUpTMDAtMDAx", "UEFBQUpTMDAtMDAy");

            Assert.Equal(IOReturnCodes.ErrorVersionCheckFailed, plugins.ImportPlugin(olderSchema, ref pluginName, ApplicationManager.GetCompatiblePluginVersions));
            Assert.Equal("MP6099-STANDARD-R0003", pluginName);
            Assert.Empty(Manager.GetPluginList("MP6099"));
            // pluginName is passed by ref, so each call can overwrite the value left by the
            // previous one.
            Assert.Equal(ExceptionType.FileLoadError, Assert.Throws<PluginManagerException>(() => plugins.ImportPlugin(corruptFirmware, ref pluginName, ApplicationManager.GetCompatiblePluginVersions)).ID);
            // Going through PluginManager, re-importing an installed plug-in throws
            // FirmwareFileExist, with the installed plug-in's full name as the message.
            // ApplicationManager.ImportPlugin returns FileExist for the same situation.
            PluginManagerException exists = Assert.Throws<PluginManagerException>(() => plugins.ImportPlugin(DataFile("LS2208.scnplg"), ref pluginName, ApplicationManager.GetCompatiblePluginVersions));
            Assert.Equal(ExceptionType.FirmwareFileExist, exists.ID);
            Assert.Equal(installed.FullNameEx, exists.Message);
        }

        [Fact]
        public void CorruptLibraryFileRaisesFileCorruptionUntilTheListenersAreReleased()
        {
            int raised = 0;
            EventHandler count = (sender, e) => raised++;
            Manager.FileCorruptionErrorRaised += count;
            string corrupt = LibraryFile("ZZ0001-STANDARD-R0001");
            try
            {
                // A truncated XML file is placed where the library looks for plug-ins.
                File.WriteAllText(corrupt, "<plug-in family=\"ZZ0001\"");
                // The first refresh, with listeners set up, raises the event once. The refresh
                // after release raises nothing, so the count stays at 1.
                Manager.InitPluginConfigListerners();
                Manager.RefreshPluginList();
                Manager.ReleasePluginConfigListeners();
                Manager.RefreshPluginList();

                Assert.Equal(1, raised);
                Assert.Empty(Manager.GetPluginList("ZZ0001"));
            }
            finally
            {
                // Unsubscribe, delete the file and refresh, so no later test loads the corrupt
                // plug-in.
                Manager.FileCorruptionErrorRaised -= count;
                File.Delete(corrupt);
                Manager.RefreshPluginList();
            }
        }

        [Fact]
        public void MetadataHashValidatesTheInstalledFirmwareFile()
        {
            ISFDApplicationManagerHelper helper = Manager;
            // The entry point is the firmware file installed in the library.
            string firmware = TestEnvironment.ImportPlugin("DS4308-1.scnplg").FilePaths[ScannerPluginFileTypes.EntryPoint];
            // The expected hash is read from the source plug-in's metadata, keyed by the firmware
            // file name.
            string hash = helper.ReadMetadataDatInfo(DataFile("DS4308-1.scnplg")).FirmwareHashes["PAAAJS00.DAT"];
            string changed = Path.Combine(TestEnvironment.Root, "PAAAJS00.DAT");
            // The same content plus one space must fail the hash check.
            File.WriteAllText(changed, File.ReadAllText(firmware) + " ");

            Assert.True(helper.IsFirmwareFileValid(new FileInfo(firmware), hash));
            Assert.False(helper.IsFirmwareFileValid(new FileInfo(changed), hash));
        }

        #endregion

        #region Discontinued and compatible versions

        [Fact]
        public void DiscontinuedAndCompatibleVersionsAreTheSettingsOnEveryRead()
        {
            // Reading twice checks that the properties give the same values on every read, not
            // only on the first.
            for (int read = 0; read < 2; read++)
            {
                Assert.Equal(new[] { "LS1203" }, ApplicationManager.GetDiscontinuedPlugins);
                // Version("1.0000") parses as major 1 and minor 0, so it equals Version("1.0").
                // "1.1000" has minor 1000.
                Assert.Equal(new[] { new Version("1.0000"), new Version("1.1000") }, ApplicationManager.GetCompatiblePluginVersions);
            }
        }

        #endregion

        #region Find a plug-in

        [Fact]
        public void FirmwareFindsItsVersionOfTheModelsPlugin()
        {
            ScannerPlugInVersion first = TestEnvironment.ImportPlugin("DS4308-1.scnplg");
            ScannerPlugInVersion second = TestEnvironment.ImportPlugin("DS4308-2.scnplg");

            // A lookup by model and firmware picks the plug-in whose firmware matches: the first
            // file's firmware gives R0010, the second's gives R0020.
            Assert.Equal("R0010", Manager.GetScannerPluginVersion(DS4308, "PAAAJS00-001-R00").Revision);
            Assert.Equal("R0020", Manager.GetScannerPluginVersion(DS4308, "PAAAKS00-002-R00").Revision);
            Assert.Equal("PAAAJS00-001-R00", first.FirmwareDisplayName);
            // The latest lookup gives R0020 even when given the older firmware, both by model and
            // by family plus plug-in name.
            Assert.Equal("R0020", Manager.GetLatestScannerPluginVersion(DS4308, "PAAAJS00-001-R00").Revision);
            Assert.Equal("R0020", Manager.GetLatestScannerPluginVersion("DS4308", "PAAAJS00-001-R00", "STANDARD").Revision);
            // The version list comes newest first.
            Assert.Equal(new[] { second.FullNameEx, first.FullNameEx }, Manager.GetPlugin(DS4308, "PAAAJS00-001-R00").ScannerPlugInVersionList.Keys);
            Assert.Equal("DS4308", Manager.GetScannerModel(DS4308).Family);
        }

        [Fact]
        public void UnknownModelGivesAPlaceholder()
        {
            // An unknown model gives a placeholder marked unavailable, with the model split at the
            // first dash: "XX9999-AB" becomes family "XX9999" and name "AB".
            ScannerPlugInVersion version = Manager.GetScannerPluginVersion("XX9999-AB", "XXXXXX00-001-R00");

            Assert.False(version.IsAvailable);
            Assert.Equal("XX9999", version.Family);
            Assert.Equal("AB", version.Name);
            Assert.False(Manager.GetLatestScannerPluginVersion("XX9999-AB", "XXXXXX00-001-R00").IsAvailable);
            // An unknown model gives empty collections rather than null.
            Assert.Empty(Manager.GetPlugin("XX9999-AB").ScannerPlugInVersionList);
            Assert.Empty(Manager.GetPluginList("XX9999-AB"));
        }

        [Fact]
        public void CordlessScannerFindsItsCombinedAndDirectBluetoothPlugin()
        {
            TestEnvironment.ImportPlugin("DS8178.scnplg");
            TestEnvironment.ImportPlugin("DS4308-1.scnplg");

            // The combined lookup takes the cordless model and firmware, then the cradle model and
            // firmware, and is expected to give the DS8178 plug-in.
            Assert.Equal("DS8178", Manager.GetCombinedScannerPluginVersion(DS8178, "CAACJS00-007-R00", "", CR8178, "PAADKS00-004-R00", 0).Family);
            Assert.True(Manager.GetLatestCombinedScannerPluginVersion(DS8178, CR8178).IsAvailable);
            Assert.True(Manager.GetScannerPluginVersionForDirectBTScanner(DS8178, "CAACJS00-007-R00", "").IsAvailable);
            // The corded DS4308 has no plug-in for direct Bluetooth.
            Assert.False(Manager.GetScannerPluginVersionForDirectBTScanner(DS4308, "PAAAJS00-001-R00", "").IsAvailable);
            // A cordless scanner paired with a corded model as its base finds no combined plug-in.
            Assert.False(Manager.GetCombinedScannerPluginVersion(DS8178, "CAACJS00-007-R00", "", DS4308, "PAAAJS00-001-R00", 0).IsAvailable);
        }

        [Fact]
        public void LatestPluginOfADirectBluetoothScannerIsOneThatDownloadsItsFirmware()
        {
            string copy = PluginCopy("DS8178.scnplg", "DS8179.scnplg", "DS8178", "DS8179");
            // The copy gets a second family, and its "COMBINEDCFE" value is replaced with
            // "SnapIn". After that, the copy is found by the direct Bluetooth latest lookup, while
            // the unchanged DS8178 is not.
            File.WriteAllText(copy, File.ReadAllText(copy).Replace("\"COMBINEDCFE\"", "\"SnapIn\""));
            string pluginName = null;
            // The import result is not checked; the assertions below show whether it worked.
            PluginManager.GetPluginManager().ImportPlugin(copy, ref pluginName, ApplicationManager.GetCompatiblePluginVersions);
            TestEnvironment.ImportPlugin("DS8178.scnplg");

            Assert.Equal("DS8179-STANDARD-R0007", Manager.GetLatestScannerPluginVersionForDirectBTScanner("DS8179-SR7U2100SFW", "CAACJS00-007-R00").FullNameEx);
            Assert.False(Manager.GetLatestScannerPluginVersionForDirectBTScanner(DS8178, "CAACJS00-007-R00").IsAvailable);
            Assert.False(Manager.GetLatestScannerPluginVersionForDirectBTScanner(DS4308, "PAAAJS00-001-R00").IsAvailable);
        }

        [Fact]
        public void SupportedPluginOfAConnectedScannerIsItsModelsPlugin()
        {
            TestEnvironment.ImportPlugin("LS2208.scnplg");
            // The scanner is built from a serial, model and address, with the model and firmware
            // set again through the initializer.
            NGSolutionGlobals.RSMScanner scanner = new NGSolutionGlobals.RSMScanner("S1", "LS2208-SR20001R-UR", IPAddress.Loopback) { Model = "LS2208-SR20001R-UR", Firmware = "NBRPUAAM" };

            // FullName leaves out the revision; LatestPlugIn.FullNameEx includes it.
            Assert.Equal("LS2208-STANDARD", Manager.GetSupportedPlugin(scanner).FullName);
            Assert.Equal("LS2208-STANDARD-R0005", Manager.GetSupportedPlugin(scanner).LatestPlugIn.FullNameEx);
        }

        #endregion

        #region Family lists

        [Fact]
        public void FamiliesComeBackSortedWithDS1001LastAndSplitForStaging()
        {
            foreach (string plugin in new[] { "DS1001.scnplg", "MP6000.scnplg", "LS2208.scnplg", "DS4308-1.scnplg" })
            {
                TestEnvironment.ImportPlugin(plugin);
            }
            // The MP7000 copy adds a second family that is supported for staging. It is removed
            // again in finally.
            string mp7000 = PluginCopy("MP6000.scnplg", "MP7000.scnplg", "MP6000", "MP7000");
            try
            {
                TestEnvironment.ImportPlugin(mp7000);
                List<string> families = Manager.GetScannerFamilyList().Select(f => f.Name).ToList();

                Assert.Equal("DS1001", families.Last());
                // All families except the last must already be in sorted order; DS1001 is placed
                // after them.
                Assert.Equal(families.Take(families.Count - 1).OrderBy(f => f), families.Take(families.Count - 1));
                Assert.Contains("LS2208", families);
                // Only MP6 and MP7 families are staging-supported, both copies are present,
                // neither is unsupported, and DS4308 is listed as unsupported.
                Assert.All(Manager.GetOfflineSFDSupportedScannerList().Keys, f => Assert.True(f.StartsWith("MP6") || f.StartsWith("MP7")));
                Assert.Subset(new HashSet<string>(Manager.GetOfflineSFDSupportedScannerList().Keys), new HashSet<string> { "MP6000", "MP7000" });
                Assert.Empty(Manager.GetOfflineSFDUnsupportedScannerList().Keys.Intersect(new[] { "MP6000", "MP7000" }));
                Assert.Contains("DS4308", Manager.GetOfflineSFDUnsupportedScannerList().Keys);
            }
            finally
            {
                File.Delete(LibraryFile("MP7000-STANDARD-R0003"));
                Manager.RefreshPluginList();
            }
        }

        [Fact]
        public void SMSListLeavesOutNonEnterpriseFamilies()
        {
            // The LS1203 copy is expected to appear in the offline list but not in the SMS list.
            string plugin = PluginCopy("DS1001.scnplg", "LS1203-1.scnplg", "DS1001", "LS1203");
            try
            {
                TestEnvironment.ImportPlugin(plugin);
                TestEnvironment.ImportPlugin("LS2208.scnplg");

                Assert.Contains("LS1203", Manager.GetOfflineScannerList().Keys);
                Assert.DoesNotContain("LS1203", Manager.GetOfflineSMSScannerList().Keys);
                Assert.Contains("LS2208", Manager.GetOfflineSMSScannerList().Keys);
            }
            finally
            {
                File.Delete(LibraryFile("LS1203-GENERIC-R0001"));
                Manager.RefreshPluginList();
            }
        }

        [Fact]
        public void UsedFamilyHeadsTheRecentList()
        {
            TestEnvironment.ImportPlugin("LS2208.scnplg");
            TestEnvironment.ImportPlugin("MP6000.scnplg");

            // Using LS2208 again moves it back to the front instead of adding it twice: LS2208,
            // MP6000, LS2208 leaves LS2208 first and MP6000 second.
            Manager.UpdateRecentlyUsedScannerFamilyList("LS2208");
            Manager.UpdateRecentlyUsedScannerFamilyList("MP6000");
            Manager.UpdateRecentlyUsedScannerFamilyList("LS2208");

            Assert.Equal(new[] { "LS2208", "MP6000" }, Manager.GetRecentScannerFamilyList().Select(f => f.Name).Take(2));
            Assert.Equal(1, Manager.GetRecentScannerFamilyList().Count(f => f.Name == "LS2208"));
        }

        [Fact]
        public void LS2208PluginsAreGroupedByTheLengthOfTheirFirmware()
        {
            TestEnvironment.ImportPlugin("LS2208.scnplg");
            // Renames the plug-in to TFAST and gives it a 16-character firmware in place of the
            // 8-character "NBRPUAAM". The two plug-ins then fall into different groups.
            string tFast = PluginCopy("LS2208.scnplg", "LS2208-T.scnplg", "name=\"STANDARD\" revision=\"R0005\" build=\"2\" type=\"Standard\" firmware=\"NBRPUAAM\"", "name=\"TFAST\" revision=\"R0005\" build=\"2\" type=\"Standard\" firmware=\"PAABLS00-001-R00\"");
            try
            {
                TestEnvironment.ImportPlugin(tFast);
                Dictionary<LS2208ScannerTypes, ScannerFamily> groups = Manager.GetLS2208ScannerByGroup();

                Assert.Equal(new[] { "LS2208-STANDARD" }, groups[LS2208ScannerTypes.BCode].ScannerPlugInList.Select(p => p.FullName));
                Assert.Equal(new[] { "LS2208-TFAST" }, groups[LS2208ScannerTypes.TFASTCode].ScannerPlugInList.Select(p => p.FullName));
            }
            finally
            {
                File.Delete(LibraryFile("LS2208-TFAST-R0005"));
                Manager.RefreshPluginList();
            }
        }

        #endregion

        #region Text reports

        [Fact]
        public void PluginListReportListsEveryPlugin()
        {
            // ShowPluginList needs an entry assembly, so the dummy exe runs first.
            RunAsProgram();
            TestEnvironment.ImportPlugin("DS4308-1.scnplg");
            TestEnvironment.ImportPlugin("LS2208.scnplg");

            Assert.Equal(IOReturnCodes.SUCCESS_SHOW_PLUGIN_LIST, Manager.ShowPluginList());
            // Single assumes the report folder holds exactly one report matching the wildcard.
            string report = File.ReadAllText(Directory.GetFiles(Paths.ScannerPluginListPath, "123Scan_Scanners_Plug-ins_*.txt").Single());
            Assert.Contains("Plug-in          : DS4308-STANDARD", report);
            Assert.Contains("DS4308-STANDARD-R0010  Firmware PAAAJS00-001-R00)", report);
            Assert.Contains("Plug-in          : LS2208-STANDARD", report);
            Assert.Contains("LS2208-SR20007R-UR", report);
        }

        [Fact]
        public void DeveloperReportListsTheNumericParameters()
        {
            Scanner scanner = Manager.GetScanner(TestEnvironment.ImportPlugin("DS4308-1.scnplg"));

            Assert.Equal(IOReturnCodes.SUCCESS_SHOW_PLUGIN_LIST, Manager.ShowPluginAttribReport(scanner));
            // The report's file name is built from the plug-in's full name with its revision.
            string report = File.ReadAllText(Path.Combine(Paths.AppDeveloperReportPath, "App Developer Report _ DS4308-STANDARD-R0010.txt"));
            Assert.Contains(" 140            Beeper Volume", report);
            Assert.Contains("[2] - Low", report);
            Assert.Contains("Min  - 5", report);
            Assert.Contains(" : Imaging", report);
        }

        /// <summary>
        /// The program is an exe; in the test host's domain the entry assembly (ShowPluginList prints its version) is
        /// missing until an exe has run in it, so an empty one runs first.
        /// </summary>
        private static void RunAsProgram()
        {
            // Once an exe has run in the domain, this returns early, so later calls do nothing.
            if (Assembly.GetEntryAssembly() != null)
                return;
            // The assembly is only saved, never run from memory, and it is written under the test
            // root so ExecuteAssembly can load it from there.
            AssemblyBuilder program = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("Program"), AssemblyBuilderAccess.Save, Directory.CreateDirectory(TestEnvironment.Root).FullName);
            TypeBuilder type = program.DefineDynamicModule("Program", "Program.exe").DefineType("Program");
            MethodBuilder main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
            // Main does nothing but return.
            main.GetILGenerator().Emit(OpCodes.Ret);
            type.CreateType();
            // Without an entry point the saved file is not runnable. The test relies on
            // ExecuteAssembly making it the domain's entry assembly.
            program.SetEntryPoint(main);
            program.Save("Program.exe");
            AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(TestEnvironment.Root, "Program.exe"));
        }

        #endregion

        #region New configuration from a plug-in

        [Fact]
        public void NewConfigurationHasThePluginsParametersAndCapabilities()
        {
            ScannerPlugInVersion version = TestEnvironment.ImportPlugin("DS4308-1.scnplg");
            Scanner scanner = Manager.GetScanner(version);

            Assert.Equal(ScannerObjectStates.OK, scanner.State);
            Assert.Same(version, scanner.Plugin);
            // The groups come back in the order the plug-in defines them.
            Assert.Equal(new[] { "SYMBOLOGIES", "GENERAL", "IMAGING" }, scanner.RawParameterGroups.Keys);
            Assert.Equal(new[] { "669" }, scanner.RawParameterGroups["IMAGING"].Parameters.Select(p => p.ID));
            Assert.Equal("Medium", scanner.RawParameterDictionary["140"].ParaValues["1"].Caption);
            Assert.Equal("20", scanner.RawParameterDictionary["136"].CurrentValue.Value);
            Assert.Equal("General", scanner.RawParameterDictionary["136"].AbsolutePath);
            // The tree and the flat dictionary hold the same Parameter objects, so a change made
            // through one shows in the other.
            Assert.Same(scanner.RawParameterDictionary["1"], ((ParameterGroup)scanner.ScannerParameters[0].Item).Items[0].Item);
            Assert.Contains(NGScannerCapabilities.METRICS, scanner.Capabilities.Keys);
            Assert.Equal("1.0", scanner.TriggerParameterVersion);
            Assert.Equal(new[] { "PBC-CODE128", "PBC-DATAMATRIX", "PBC-PDF417" }, scanner.SupportedProgrammingBarcodeTypes.Select(b => b.BarcodeID));
            Assert.NotNull(scanner.ADFParameterCat);
            Assert.False(scanner.IsMDFSupported);
        }

        [Fact]
        public void MissingOrCorruptPluginFileGivesNoScanner()
        {
            // This version was never imported, so at first no library file exists for it.
            ScannerPlugInVersion version = new ScannerPlugInVersion() { Family = "ZZ0002", Name = "STANDARD", Revision = "R0001", IsAvailable = true };
            int raised = 0;
            EventHandler count = (sender, e) => raised++;
            // Listeners are set up before subscribing, so the corruption event can be raised
            // during GetScanner.
            Manager.InitPluginConfigListerners();
            Manager.FileCorruptionErrorRaised += count;
            try
            {
                // With no file at all, PluginManager reports PLUGIN_READ_FAILED.
                Assert.Equal(ScannerObjectStates.PLUGIN_READ_FAILED, PluginManager.GetPluginManager().GetScanner(version).State);
                File.WriteAllText(LibraryFile(version.FullNameEx), "<plug-in><parameters>");

                // With a malformed file in place, the manager gives NOT_FOUND and raises the
                // corruption event once. A default, empty plug-in version also gives NOT_FOUND.
                Assert.Equal(ScannerObjectStates.NOT_FOUND, Manager.GetScanner(version).State);
                Assert.Equal(1, raised);
                Assert.Equal(ScannerObjectStates.NOT_FOUND, Manager.GetScanner(new ScannerPlugInVersion()).State);
            }
            finally
            {
                Manager.FileCorruptionErrorRaised -= count;
                Manager.ReleasePluginConfigListeners();
                File.Delete(LibraryFile(version.FullNameEx));
            }
        }

        #endregion

        #region Plug-in against configuration

        [Fact]
        public void ConfigurationIsCompatibleWithItsPluginUpToItsRevision()
        {
            ScannerPlugInVersion older = TestEnvironment.ImportPlugin("DS4308-1.scnplg");
            ScannerPlugInVersion newer = TestEnvironment.ImportPlugin("DS4308-2.scnplg");
            ScannerPlugInVersion other = TestEnvironment.ImportPlugin("LS2208.scnplg");
            Scanner configuration = Manager.GetScanner(newer);

            // A configuration built from the newer plug-in counts as compatible with both
            // plug-ins. One built from the older plug-in is CompatibleUpgradable against the newer
            // one. Another family is incompatible.
            Assert.Equal(ConfigurationCompatibilities.Compatible, Manager.PluginScannerCompatibility(newer, configuration));
            Assert.Equal(ConfigurationCompatibilities.Compatible, Manager.PluginScannerCompatibility(older, configuration));
            Assert.Equal(ConfigurationCompatibilities.CompatibleUpgradable, Manager.PluginScannerCompatibility(newer, Manager.GetScanner(older)));
            Assert.Equal(ConfigurationCompatibilities.Incompatible, Manager.PluginScannerCompatibility(other, configuration));
        }

        [Fact]
        public void DirectBluetoothCompatibilityNeedsABluetoothPlugin()
        {
            ScannerPlugInVersion cordless = TestEnvironment.ImportPlugin("DS8178.scnplg");
            ScannerPlugInVersion corded = TestEnvironment.ImportPlugin("DS4308-1.scnplg");

            // The cordless plug-in is compatible with its own configuration for direct Bluetooth.
            // The corded plug-in is not, even with its own configuration.
            Assert.Equal(ConfigurationCompatibilities.Compatible, Manager.PluginScannerCompatibilityDirectBTScanner(cordless, Manager.GetScanner(cordless)));
            Assert.Equal(ConfigurationCompatibilities.Incompatible, Manager.PluginScannerCompatibilityDirectBTScanner(corded, Manager.GetScanner(corded)));
        }

        #endregion
    }
}
