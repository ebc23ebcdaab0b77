/*
 * Exercises the settings side of ApplicationManager and its ApplicationResource. It covers reading
 * and writing configuration nodes and attributes, preferences, config-file versions,
 * registry-backed limits, the recent-file list, command-line files, first-run flags, locale
 * loading and small file helpers. Most tests use the one manager shared through TestEnvironment
 * and put back any setting they change in a finally block, so later tests find it as before. Tests
 * that must see what a fresh start reads from disk go through Restart, which runs a job against a
 * manager built in a new application domain whose Paths point under a chosen root. StoredSetting
 * then checks the written AppConfig.xml directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;
using Microsoft.Win32;
using NGSolutionGlobals;
using Xunit;
using FileTypes = NGSolutionGlobals.GlobalEnumerations.FileTypes;
using IOReturnCodes = NGSolutionGlobals.GlobalEnumerations.IOReturnCodes;

namespace NGApplicationManager.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// The manager every test here shares; settings changed through it stay changed for later
        /// tests unless a test restores them.
        /// </summary>
        private static ApplicationManager Manager
        {
            get { return TestEnvironment.Manager; }
        }

        /// <summary>
        /// Starts the library again in an application domain of its own, as a new run of the program would,
        /// with its folders under root; runs job on that manager and hands back what it returned.
        /// </summary>
        private static object Restart(string root, Func<ApplicationManager, object> job)
        {
            // the first start wrote the driver's version; Mono keeps registry writes in memory for a while
            Manager.ToString();
            // Flush pushes that write out so the start in the new domain can read it; the key has
            // to exist already, which the shared start above is relied on to ensure.
            using (RegistryKey driver = Registry.CurrentUser.OpenSubKey(@"Software\CoreScanner"))
            {
                driver.Flush();
            }
            // A new domain has its own statics, so ApplicationManager.GetManager there builds a
            // fresh manager instead of returning the shared one; the copied setup keeps the same
            // base directory.
            AppDomain domain = AppDomain.CreateDomain("restart", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // root and job cross into the new domain as domain data; the jobs passed in use
                // only their manager parameter and statics, so the delegate carries no captured
                // state.
                domain.SetData("root", root);
                domain.SetData("job", job);
                // DoCallBack runs RunRestarted inside the new domain, which stores the job's
                // return under result; GetData brings it back here, so a job should return a plain
                // value such as the strings and ints the tests use.
                domain.DoCallBack(RunRestarted);
                return domain.GetData("result");
            }
            finally
            {
                // Unloading in finally discards the restarted manager and its statics even when
                // the job throws, so only the shared manager is left in this domain.
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// Runs inside the new domain: Paths are set before GetManager so the manager built there
        /// uses folders under root, while resources still come from the base directory.
        /// </summary>
        private static void RunRestarted()
        {
            AppDomain domain = AppDomain.CurrentDomain;
            string root = (string)domain.GetData("root");
            Paths.App = Path.Combine(root, "App");
            Paths.ApplicationData = Path.Combine(root, "AppData");
            Paths.Temp = Path.Combine(root, "Temp");
            Paths.SystemTemp = Path.Combine(root, "SystemTemp");
            Paths.ResourceFilePath = Path.Combine(domain.BaseDirectory, "Resources");
            // The folders are created first so the fresh start finds each folder it writes to
            // already present.
            foreach (string folder in new[] { Paths.App, Paths.ApplicationData, Paths.Temp, Paths.SystemTemp })
            {
                Directory.CreateDirectory(folder);
            }
            domain.SetData("result", ((Func<ApplicationManager, object>)domain.GetData("job"))(ApplicationManager.GetManager()));
        }

        /// <summary>
        /// A GUID name gives each call its own empty root under TestEnvironment.Root, so a restart
        /// there finds no AppConfig.xml from an earlier run.
        /// </summary>
        private static string NewFolder()
        {
            string folder = Path.Combine(TestEnvironment.Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Reads the saved AppConfig.xml from disk rather than through the manager, proving a value
        /// was written and not only held in memory; xpath must select an attribute or text() node,
        /// since an element's Value is null and no match makes SelectSingleNode return null.
        /// </summary>
        private static string StoredSetting(string root, string xpath)
        {
            XmlDocument appConfig = new XmlDocument();
            appConfig.Load(Path.Combine(root, "App", "AppConfig.xml"));
            return appConfig.SelectSingleNode(xpath).Value;
        }

        [Fact]
        public void MissingAppConfigIsCreatedAndASavedSettingReadsBackAfterRestart()
        {
            string root = NewFolder();

            // string.Join evaluates its arguments in order, so the version is read before it is
            // set; on an empty root the read gives the version the newly created configuration
            // carries, and each set call and Save returns True.
            object created = Restart(root, m => string.Join("|",
                m.Resources.GetSettingNode("/appconfig/application/version"),
                m.Resources.SetSettingNode("/appconfig/application/version", "9.8.7.6"),
                m.Resources.SetSettingAttribute("/appconfig", "version", "1.0.0.1"),
                m.Resources.Save()));
            object reloaded = Restart(root, m => m.Resources.GetSettingNode("/appconfig/application/version"));

            Assert.Equal("2.1.3.4|True|True|True", created);
            Assert.Equal("9.8.7.6", reloaded);
            Assert.Equal("1.0.0.1", StoredSetting(root, "/appconfig/@version"));
        }

        [Fact]
        public void SettingsComeFromEitherFileAndUnknownPathsGiveNothing()
        {
            ApplicationResource resources = Manager.Resources;

            Assert.StartsWith("<driver>", resources.GetSettingXML("/appconfig/driver"));
            Assert.Equal(6, resources.GetSettingXMLNodeList("/appconfig/settings/app-preferences-master/group/parameter").Count);
            Assert.Equal("Printing", resources.GetSettingAttribute("/appconfig/settings/app-preferences-master/group", "title"));
            Assert.Equal("1.1", resources.GetSettingNode("/appconfig/settings/config-file/default-version"));

            // Unknown paths never throw: the string getters return empty and the node-list getter
            // returns null rather than an empty list, so callers must check for null.
            Assert.Equal("", resources.GetSettingNode("/appconfig/none"));
            Assert.Equal("", resources.GetSettingXML("/appconfig/none"));
            Assert.Null(resources.GetSettingXMLNodeList("/appconfig/none"));
            Assert.Equal("", resources.GetSettingAttribute("/appconfig/none", "title"));
            Assert.False(resources.SetSettingNode("/appconfig/none", "x"));
            // Setting an attribute the node lacks returns false instead of adding it, and a null
            // value is refused even for an existing node.
            Assert.False(resources.SetSettingAttribute("/appconfig/application", "none", "x"));
            Assert.False(resources.SetSettingNode("/appconfig/application/locale", null));
        }

        [Fact]
        public void PreferenceIsTheDefaultOverlaidBySavedValueAfterRestart()
        {
            ApplicationResource resources = Manager.Resources;
            Assert.Equal("0", resources.PreferenceGet("100100"));
            Assert.Equal("", resources.PreferenceGet("999999"));

            // Changing the current value in PreferencesDictionary only changes memory;
            // PreferencesSave writes it to the shared root's AppConfig.xml.
            resources.PreferencesDictionary["100100"].SetCurrentValue("1");
            try
            {
                Assert.True(resources.PreferencesSave());
                // The restart uses the shared root, so it loads the file just saved; the padded id
                // shows PreferenceGet trims its key, and value 1 carries the caption A4.
                object restarted = Restart(TestEnvironment.Root, m => m.Resources.PreferenceGet(" 100100 ") + "|" + m.Resources.PreferencesDictionary["100100"].CurrentValue.Caption);
                Assert.Equal("1|A4", restarted);
            }
            finally
            {
                // Defaults are restored and saved in finally, so the shared file holds 0 again for
                // later tests even if an assertion above failed.
                resources.PreferencesSetDefaults();
                resources.PreferencesSave();
            }
            Assert.Equal("0", resources.PreferenceGet("100100"));
            Assert.Equal("0", StoredSetting(TestEnvironment.Root, "/appconfig/settings/app-preferences/parameter[@id='100100']/text()"));
        }

        [Fact]
        public void OptionsReadCanBeSavedBack()
        {
            // Round trip: the options just read must be accepted unchanged by SaveOptionsSettings.
            Assert.True(Manager.Resources.SaveOptionsSettings(Manager.Resources.GetOptionsSettings()));
        }

        [Fact]
        public void ConfigFileVersionsEqualTheSettingsAlsoWithOneCompatibleVersion()
        {
            Assert.Equal(new Version("1.1"), Manager.GetDefaultConfigFileVersion);
            Assert.Equal(new[] { new Version("1.0"), new Version("1.1") }, Manager.GetCompatibleConfigVersions);
            Assert.Equal(new Version("1.0"), Manager.GetSpecialConfigFileVersion);
            Assert.Equal(new[] { "DS9808", "MP6000" }, Manager.GetSpecilaConfigScannerModels);

            // Init runs after the settings change because these version values are read at start;
            // without it the job would report the values loaded before the change.
            object oneVersion = Restart(NewFolder(), m =>
            {
                m.Resources.SetSettingNode("/appconfig/settings/config-file/compatible-versions", "1.1");
                m.Resources.SetSettingNode("/appconfig/settings/config-file/special-version-models", "MP7000");
                m.Init();
                return string.Join(",", m.GetCompatibleConfigVersions) + "|" + m.GetDefaultConfigFileVersion + "|" + m.GetSpecialConfigFileVersion + "|" + string.Join(",", m.GetSpecilaConfigScannerModels);
            });

            // the special version, not among the compatible ones, falls back to the default
            Assert.Equal("1.1|1.1|1.1|MP7000", oneVersion);
        }

        [Fact]
        public void OtherSettingsComeFromTheConfigurationAndTheRegistry()
        {
            Assert.Equal(2, Manager.GetMaximumFirmwareUpdateRetryAttempts());
            Assert.Equal(new[] { "DS9208", "LS2208" }, Manager.ExceptionScannersForDataView);
            // DS9208 is a data-view exception and matches in lower case, so the model check
            // ignores case; DS4308 is not in the list.
            Assert.True(Manager.IsScannerNotSupportForBarcodePrint("ds9208"));
            Assert.False(Manager.IsScannerNotSupportForBarcodePrint("DS4308"));
            bool isIPRange;
            string ipAddress1, ipAddress2;
            Manager.GetNetworkPreferences(out isIPRange, out ipAddress1, out ipAddress2);
            Assert.Equal(new object[] { true, "127.0.0.1", "127.0.0.1" }, new object[] { isIPRange, ipAddress1, ipAddress2 });
            // The expected path is joined with a literal backslash rather than Path.Combine, the
            // form the manager returns.
            Assert.Equal(Paths.LogPath + @"\Log of attached scanners.csv", Manager.GetScannerLoggingPath());

            // a value name of this run only, as other runs share Mono's registry
            string root = NewFolder();
            // CreateSubKey makes the key if it is missing; Flush makes the value visible to the
            // start in the restarted domain.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\123Scan2"))
            {
                key.SetValue(Path.GetFileName(root), 5);
                key.Flush();
            }
            try
            {
                Assert.Equal(5, Restart(root, m =>
                {
                    // In the restarted domain Paths.App is root/App, so its parent folder's name
                    // equals the registry value name written above; the retry-count setting then
                    // names that value, and after Init the manager reads 5 from it.
                    m.Resources.SetSettingNode("/appconfig/settings/scanners/firmware-update-retry-count", Path.GetFileName(Path.GetDirectoryName(Paths.App)));
                    m.Init();
                    return m.GetMaximumFirmwareUpdateRetryAttempts();
                }));
            }
            finally
            {
                // The value is removed in finally so the shared registry keeps no entry from this
                // run; the true argument opens the key for writing.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\123Scan2", true))
                {
                    key.DeleteValue(Path.GetFileName(root));
                }
            }
        }

        [Fact]
        public void ASavedOrOpenedFileHeadsTheRecentFilesAndTheEleventhDropsTheOldest()
        {
            // Saving a scanner built from the imported LS2208 plug-in eleven times puts each file
            // at the head of the recent list in turn.
            Scanner scanner = Manager.GetScanner(TestEnvironment.ImportPlugin("LS2208.scnplg"));
            // files in the temp folder stay off the list, so these are saved beside the tests
            string folder = Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Recent", Guid.NewGuid().ToString("N"))).FullName;
            List<string> saved = new List<string>();
            for (int i = 0; i < 11; i++)
            {
                saved.Add(Path.Combine(folder, i + ".scncfg"));
                Manager.SaveScannerConfiguration(scanner, saved[i]);
            }
            // Opening file 1 moves it back to the head; the list holds ten entries, so after
            // eleven saves the oldest, file 0, is gone and the order is 1, 10, 9 down to 2.
            Manager.GetScanner(saved[1]);

            Dictionary<int, FileItem> recent = Manager.GetRecentFileList();
            Assert.Equal(new[] { 1, 10, 9, 8, 7, 6, 5, 4, 3, 2 }.Select(i => saved[i]), recent.Values.Select(o => o.FilenameWithPath));
            Assert.Equal("LS2208", recent[0].Model);

            // Deleting the head entry removes only that file and leaves the others in their order.
            Manager.DeleteFromRecentFileList(recent[0]);
            Assert.Equal(new[] { 10, 9, 8, 7, 6, 5, 4, 3, 2 }.Select(i => saved[i]), Manager.GetRecentFileList().Values.Select(o => o.FilenameWithPath));
        }

        [Fact]
        public void CommandLineFileRaisesOneFileClickedWithItsValidity()
        {
            string folder = NewFolder();
            string valid = Path.Combine(folder, "valid.scncfg");
            string changed = Path.Combine(folder, "changed.scncfg");
            string missing = Path.Combine(folder, "missing.scncfg");
            Manager.SaveScannerConfiguration(Manager.GetScanner(TestEnvironment.ImportPlugin("LS2208.scnplg")), valid);
            byte[] content = File.ReadAllBytes(valid);
            // XOR with 1 flips the lowest bit of the middle byte; the copy is still reported as a
            // scanner configuration but with InvalidData.
            content[content.Length / 2] ^= 1;
            File.WriteAllBytes(changed, content);
            List<FileClickedEventArgs> raised = new List<FileClickedEventArgs>();
            EventHandler<FileClickedEventArgs> handler = (sender, e) => raised.Add(e);

            // The handler is removed in finally because NGEvents is shared; a leftover
            // subscription would keep collecting events raised by other tests.
            NGEvents.GetManager().FileClicked += handler;
            try
            {
                Manager.CommandLineParameterRecieved(valid);
                Manager.CommandLineParameterRecieved(changed);
                Manager.CommandLineParameterRecieved(missing);
            }
            finally
            {
                NGEvents.GetManager().FileClicked -= handler;
            }

            // Each call raises exactly one FileClicked, in call order; the missing file reports
            // Error and CompatibilityFile as its type.
            Assert.Equal(new[] { valid, changed, missing }, raised.Select(o => o.Filename));
            Assert.Equal(new[] { IOReturnCodes.Success, IOReturnCodes.InvalidData, IOReturnCodes.Error }, raised.Select(o => o.FileStatus).ToArray());
            Assert.Equal(new[] { FileTypes.ScannerConfigurationFile, FileTypes.ScannerConfigurationFile, FileTypes.CompatibilityFile }, raised.Select(o => o.FileType).ToArray());
        }

        [Theory]
        [InlineData("/appconfig/application/firstrun")]
        [InlineData("/appconfig/application/app-first-run")]
        public void FirstRunIsTrueOnceAndThenStoredFalse(string flag)
        {
            // The app-first-run flag is read through the static IsAppFirstRun and the other
            // through the instance IsFirstRun; both fit one Func<bool>.
            Func<bool> isFirstRun = flag.EndsWith("app-first-run") ? (Func<bool>)ApplicationManager.IsAppFirstRun : Manager.IsFirstRun;
            Manager.Resources.SetSettingNode(flag, "true");

            // The first call returns true and stores false at once, so the file holds false and a
            // second call returns false.
            Assert.True(isFirstRun());
            Assert.Equal("false", StoredSetting(TestEnvironment.Root, flag + "/text()"));
            Assert.False(isFirstRun());
        }

        [Fact]
        public void ZhoLocaleHandsTheLanguagePackToLocaleDictionary()
        {
            // SetLocaleDictionary looks for the pack at App/Languages/zho/zho.lngpck for locale
            // zho; id 1 appears twice, and the expected dictionary keeps the first text for it.
            string folder = Path.Combine(Paths.App, "Languages", "zho");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "zho.lngpck"),
                "<language-pack><dictionary><text id=\"1\">打开</text><text id=\"2\">保存</text><text id=\"1\">关闭</text></dictionary></language-pack>");
            Manager.Resources.SetSettingNode("/appconfig/application/locale", "zho");
            try
            {
                Manager.SetLocaleDictionary();
                Assert.Equal(new Dictionary<int, string> { { 1, "打开" }, { 2, "保存" } }, LocaleDictionary.Dictionary);
            }
            finally
            {
                // Going back to eng and reloading empties LocaleDictionary, and the Languages
                // folder is removed so no later test finds the pack.
                Manager.Resources.SetSettingNode("/appconfig/application/locale", "eng");
                Manager.SetLocaleDictionary();
                Directory.Delete(Path.Combine(Paths.App, "Languages"), true);
            }
            Assert.Empty(LocaleDictionary.Dictionary);
        }

        [Fact]
        public void VersionBuildAndTypeComeFromTheSettings()
        {
            ApplicationResource resources = Manager.Resources;
            resources.SetSettingNode("/appconfig/application/type", "Beta");
            try
            {
                Assert.Equal("2.1", Manager.GetApplicationVersionNumber());
                Assert.Equal("3.4", Manager.GetApplicationBuildNumber());
                Assert.Equal(new[] { false, false, true }, new[] { Manager.IsPreAlpha(), Manager.IsAlpha(), Manager.IsBeta() });

                // A version that does not parse gives 1.0 and 0.0 instead of throwing.
                resources.SetSettingNode("/appconfig/application/version", "2.x");
                Assert.Equal("1.0", Manager.GetApplicationVersionNumber());
                Assert.Equal("0.0", Manager.GetApplicationBuildNumber());
            }
            finally
            {
                resources.SetSettingNode("/appconfig/application/type", "release");
                resources.SetSettingNode("/appconfig/application/version", "2.1.3.4");
            }
        }

        [Fact]
        public void VendorTextsComeFromTheVendorFile()
        {
            Assert.Equal("http://localhost/123Scan2/drivers", Manager.GetVendorText("DriverDownloadPage"));
            // GetVendorText by name and VendorData by key return the same text; an unknown name
            // gives empty.
            Assert.Equal(Manager.GetVendorText("NG_REGISTRY_KEY"), VendorData.Instance.GetVendorText(VendorTextKey.NG_REGISTRY_KEY));
            Assert.Equal("", Manager.GetVendorText("none"));
            Assert.False(Manager.IsOEM);
        }

        [Fact]
        public void SaveAsTextFileWritesTheTextOrSaysWhyNot()
        {
            string folder = NewFolder();
            string file = Path.Combine(folder, "report.txt");

            Assert.Equal(IOReturnCodes.Success, Manager.SaveAsTextFile(file, "line 1\r\nline 2"));
            Assert.Equal("line 1\r\nline 2", File.ReadAllText(file));
            // a folder stands for a file that may not be written: a read-only file is writable for root
            Assert.Equal(IOReturnCodes.AccessDenied, Manager.SaveAsTextFile(folder, "x"));
            // A path in a folder that does not exist gives Error, distinct from AccessDenied.
            Assert.Equal(IOReturnCodes.Error, Manager.SaveAsTextFile(Path.Combine(folder, "none", "report.txt"), "x"));
        }

        [Fact]
        public void DeleteImageFileDeletesOnlyAnExistingFile()
        {
            string file = Path.Combine(NewFolder(), "image.png");
            File.WriteAllBytes(file, new byte[] { 1 });

            Assert.Equal(IOReturnCodes.OK, Manager.DeleteImageFile(file));
            Assert.False(File.Exists(file));
            // A second delete of the same path returns FileNotFound instead of throwing.
            Assert.Equal(IOReturnCodes.FileNotFound, Manager.DeleteImageFile(file));
        }

        [Fact]
        public void AScannerSetForAViewStaysSelectedUntilReleased()
        {
            // Selection compares model and serial, not references: a separate object with the same
            // values counts as selected, one with another serial does not.
            ScannerEx scanner = new ScannerEx { Model = "DS4308", SerialNumber = "S1" };
            ScannerEx sameScanner = new ScannerEx { Model = "DS4308", SerialNumber = "S1" };
            ScannerEx other = new ScannerEx { Model = "DS4308", SerialNumber = "S2" };
            Manager.SetDataViewSelectedScanner(scanner);
            Manager.SetStatsViewSelectedScanner(scanner);

            Assert.Equal(new[] { true, false, true, false }, new[] { Manager.IsSelectedInDataView(sameScanner), Manager.IsSelectedInDataView(other),
                Manager.IsSelectedInStatsView(sameScanner), Manager.IsSelectedInStatsView(other) });

            Manager.ReleaseDataViewScanner();
            // The stats view is released with a different scanner object that has serial S1;
            // afterwards neither view reports the scanner as selected.
            Manager.ReleaseStatsViewScanner(new RSMScanner("S1", "DS4308", IPAddress.Loopback) { SerialNumber = "S1" });

            Assert.False(Manager.IsSelectedInDataView(sameScanner));
            Assert.False(Manager.IsSelectedInStatsView(sameScanner));
        }

        [Fact]
        public void SPCIBarcodeComesFromTheImageStore()
        {
            XmlDocument barcode = new XmlDocument();
            // GetSPCIBarcode returns XML text, so it is parsed to check the data element.
            barcode.LoadXml(Manager.GetSPCIBarcode());

            Assert.Equal("SPCI", barcode.SelectSingleNode("/barcode/data").InnerText);
        }
    }
}
