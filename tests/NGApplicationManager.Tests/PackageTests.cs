/*
 * Tests saving and reopening SMS packages and staging packages, either as a file or as a folder
 * tree on a drive. Packages are also turned into parameter trees, staged drives are browsed back
 * into scanner trees, and missing-plug-in and corrupt-file cases are checked. Every test uses the
 * shared TestEnvironment.Manager, imports plug-ins through TestEnvironment, writes into per-test
 * folders under TestEnvironment.Root, and reads fixtures from Data/Packages beside the test
 * binaries. Tests that add a plug-in to the library or change a registry value undo it in a
 * finally block, so later tests start from the usual state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using NGSolutionGlobals;
using Xunit;
using static NGSolutionGlobals.GlobalEnumerations;

namespace NGApplicationManager.Tests
{
    public class PackageTests
    {
        private static ApplicationManager Manager
        {
            get { return TestEnvironment.Manager; }
        }

        private static string DataFile(string name)
        {
            // DataFile("") gives the Packages folder itself, which a later test browses as a
            // staging root.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Packages", name);
        }

        private static string Folder(string name)
        {
            // CreateDirectory also returns the existing folder, so a test can call this again with
            // the same name. FullName gives an absolute path.
            return Directory.CreateDirectory(Path.Combine(TestEnvironment.Root, "Packages", name)).FullName;
        }

        /// <summary>
        /// A new staging package whose one rule loads ABC.STGCFG into the scanners of the plug-in and updates their firmware.
        /// </summary>
        private static SMSPackage StagingPackage(ScannerPlugInVersion plugin)
        {
            // A new staging package starts with exactly one rule, which is why rule 0 can be
            // filled in directly.
            SMSPackage package = Manager.GetSFDPackage();
            package.Rules[0].Plugin = plugin;
            package.Rules[0].EnableConfigureScanner = true;
            package.Rules[0].ConfigFileSource = DataFile(Path.Combine("Staging_Files-ABC", "ABC.STGCFG"));
            package.Rules[0].EnableFirmwareDownload = true;
            return package;
        }

        /// <summary>
        /// The parameters reachable from a scanner's parameter tree.
        /// </summary>
        private static List<Parameter> Reachable(IEnumerable<ParameterItem> items)
        {
            // Walks the tree depth first: groups are expanded recursively, and items that are
            // neither a group nor a parameter are skipped. Callers sort by ID before comparing, so
            // the walk order does not matter.
            List<Parameter> parameters = new List<Parameter>();
            foreach (ParameterItem item in items)
            {
                if (item.Item is ParameterGroup)
                    parameters.AddRange(Reachable(((ParameterGroup)item.Item).Items));
                else if (item.Item is Parameter)
                    parameters.Add((Parameter)item.Item);
            }
            return parameters;
        }

        #region SMS package

        [Fact]
        public void SMSPackageSavedAndReopenedHasTheSameRulesWithTheirPluginsResolved()
        {
            ScannerPlugInVersion plugin = TestEnvironment.ImportPlugin("DS4308-1.scnplg");
            SMSPackage package = Manager.GetSMSPackage();
            // Single also asserts that a new SMS package starts with exactly one rule.
            SMSRule scheduled = package.Rules.Single();
            scheduled.Plugin = plugin;
            scheduled.EnableConfigureScanner = true;
            scheduled.ConfigFileSource = DataFile(Path.Combine("Staging_Files-ABC", "B.STGCFG"));
            scheduled.EventOnDateTime = true;
            scheduled.OnDateTimeComplete = new DateTime(2024, 5, 1, 8, 30, 0);
            scheduled.RecurrentPattern = new ParameterValue("Every day", "Daily");
            SMSRule empty;
            package.AddNewRule(out empty);
            empty.EventOnServiceStart = true;
            package.Notes = "Line 2";
            package.GlobalData.EventOnPackageDownload = true;
            string file = Path.Combine(Folder("Sms"), "Line.smspkg");

            Assert.Equal(IOReturnCodes.Success, Manager.SaveSMSPackage(package, file, false));
            SMSPackage reopened = Manager.GetSMSPackage(file, false);

            Assert.Equal(SMSPackageStates.PackageStatusOK, reopened.Status);
            // Device names follow rule position: "Device Group 1", then "Device Group 2".
            Assert.Equal(new[] { "Device Group 1", "Device Group 2" }, reopened.Rules.Select(r => r.DeviceName));
            Assert.Equal(plugin.FullNameEx, reopened.Rules[0].Plugin.FullNameEx);
            Assert.Equal(PluginStates.Compatible, reopened.Rules[0].PluginState);
            // The plug-in file travels inside the package and is found after reopening under
            // ExtractedFilePath, in the package's plug-in folder.
            Assert.True(File.Exists(Path.Combine(reopened.ExtractedFilePath, reopened.GlobalData.PluginFolder, reopened.Rules[0].PluginFilename)));
            // The files' text is compared rather than their paths, because the reopened rule
            // points at its own copy of the configuration.
            Assert.Equal(File.ReadAllText(scheduled.ConfigFileSource), File.ReadAllText(reopened.Rules[0].ConfigFileSource));
            Assert.Equal(scheduled.OnDateTimeComplete, reopened.Rules[0].OnDateTimeComplete);
            Assert.Equal("Every day", reopened.Rules[0].RecurrentPattern.Caption);
            // The rule without settings comes back with SNAPI as its protocol and a plug-in marked
            // unavailable.
            Assert.Equal("SNAPI", reopened.Rules[1].ManagementProtocol.Caption);
            Assert.False(reopened.Rules[1].Plugin.IsAvailable);
            Assert.True(reopened.Rules[1].EventOnServiceStart);
            Assert.Equal("Line 2", reopened.Notes);
            // Assert.Same checks that the rules share one GlobalData object, so package-wide flags
            // read the same from every rule.
            Assert.Same(reopened.GlobalData, reopened.Rules[1].GlobalData);
            Assert.True(reopened.GlobalData.EventOnPackageDownload);
            Assert.True(reopened.GlobalData.IsSaved);
        }

        #endregion

        #region SMS package as configuration

        [Fact]
        public void EveryRowOfAnSMSPackageIsReachableFromItsParameterTree()
        {
            SMSPackage package = Manager.GetSMSPackage();
            package.Rules[0].Plugin = TestEnvironment.ImportPlugin("DS4308-1.scnplg");
            package.Rules[0].EventOnDateTime = true;
            package.EnableLogging = true;

            // GetSMSScannerDOM shows the package as a Scanner, so it can be viewed like a
            // configuration.
            Scanner scanner = Manager.GetSMSScannerDOM(package);

            // IDs are numeric strings, so they are sorted as integers: "9" comes before "10".
            // Assert.Equal compares the sequences item by item, so a parameter missing from the
            // tree, or an extra or duplicated one, fails the test.
            Assert.Equal(scanner.RawParameterDictionary.Values.OrderBy(p => int.Parse(p.ID)), Reachable(scanner.ScannerParameters).OrderBy(p => int.Parse(p.ID)));
            // The rule's first model and the package's log path must each appear as some
            // parameter's value.
            Assert.Contains(scanner.RawParameterDictionary.Values, p => p.CurrentValue.Value == package.Rules[0].Plugin.Models[0]);
            Assert.Contains(scanner.RawParameterDictionary.Values, p => p.CurrentValue.Value == package.LogPath);
            // a rule that does not repeat shows no reoccurrence interval; one that repeats shows it
            Assert.DoesNotContain(scanner.RawParameterDictionary.Values, p => p.Title == Properties.NGApplicationManagerRes.ReoccurrenceInterval_Message);
            package.Rules[0].RecurrentPattern = new ParameterValue("Every day", "Daily");
            // A fresh DOM is built after the change, because the one built earlier is not expected
            // to follow later edits to the package.
            Assert.Contains(Manager.GetSMSScannerDOM(package).RawParameterDictionary.Values, p => p.Title == Properties.NGApplicationManagerRes.ReoccurrenceInterval_Message && p.CurrentValue.Value == "Every day");
        }

        #endregion

        #region Staging package

        [Fact]
        public void StagingPackageSavedToAFileAndReopenedHasTheSameRules()
        {
            ScannerPlugInVersion plugin = TestEnvironment.ImportPlugin("DS4308-1.scnplg");
            SMSPackage package = StagingPackage(plugin);
            SMSRule defaults, unstaged;
            package.AddNewRule(out defaults);
            defaults.Plugin = plugin;
            package.AddNewRule(out unstaged);
            string file = Path.Combine(Folder("SfdFile"), "Line.sfdpkg");

            // A new staging package already reports itself as saved before anything is written.
            Assert.True(package.GlobalData.IsSaved);
            // Saving to a file returns NoError, while the SMS save above returns Success.
            Assert.Equal(IOReturnCodes.NoError, Manager.SaveSFDPackageToFile(package, file, false));
            SMSPackage reopened = Manager.GetSFDPackage(file, false);

            // Saving to a file records that path as the package's Filename.
            Assert.Equal(file, package.Filename);
            Assert.Equal(SMSPackageStates.NO_ERROR, reopened.Status);
            // The rule with no plug-in is left out, so the rules that come back are numbered 1 and
            // 2.
            Assert.Equal(new[] { 1, 2 }, reopened.Rules.Select(r => r.Id));
            Assert.All(reopened.Rules, r => Assert.Equal(plugin.FullNameEx, r.Plugin.FullNameEx));
            Assert.True(reopened.Rules[0].EnableConfigureScanner && reopened.Rules[0].EnableFirmwareDownload);
            Assert.Equal("ABC.STGCFG", Path.GetFileName(reopened.Rules[0].ConfigFileSource));
            Assert.False(reopened.Rules[1].EnableConfigureScanner);
            // A rule that does not configure still carries a configuration file; the test expects
            // it to open with the name "Defaults".
            Assert.Equal("Defaults", Manager.GetScanner(reopened.Rules[1].ConfigFileSource, false).ConfigName);
            // Here PluginFilename is a full path that exists by itself, unlike the SMS case, where
            // it is joined with the extraction folder.
            Assert.True(File.Exists(reopened.Rules[0].PluginFilename));
        }

        [Fact]
        public void StagingFolderIsUpdatedForTheSamePackageAndReplacedForAnother()
        {
            ScannerPlugInVersion plugin = TestEnvironment.ImportPlugin("DS4308-1.scnplg");
            SMSPackage package = StagingPackage(plugin);
            // The trailing separator makes this folder act as the root of a flash drive.
            string drive = Folder("Drive") + Path.DirectorySeparatorChar;
            // Staged files for a rule go under STAGING_FLASH_DRIVE_STAGING_FILEPATH, in a folder
            // named "Staging_Files-" plus the device group name.
            string device = Path.Combine(drive + GlobalConstants.STAGING_FLASH_DRIVE_STAGING_FILEPATH, "Staging_Files-Device Group 1");
            string writtenBack = Path.Combine(device, "S1002.STGCFG");

            // Before the first save, no staging folder exists on the drive.
            Assert.Equal(IOReturnCodes.FileNotFound, Manager.IsSDFFolderExist(package, drive));
            Assert.Equal(IOReturnCodes.NoError, Manager.SaveSFDPackage(package, drive));
            // The rule's configuration is copied under the device group's name with the .STGCFG
            // extension.
            Assert.Equal(File.ReadAllText(package.Rules[0].ConfigFileSource), File.ReadAllText(Path.Combine(device, "Device Group 1.STGCFG")));
            // The firmware file is copied because the rule has EnableFirmwareDownload set.
            Assert.True(File.Exists(Path.Combine(device, "PAAAJS00.DAT")));
            // Stands in for a scanner writing its configuration back under its serial number.
            File.Copy(DataFile(Path.Combine("Staging_Files-ABC", "B.STGCFG")), writtenBack);
            // The root also appears among its own children, so Distinct reduces the two files to
            // their two names.
            Assert.Equal(new[] { "Front", "Back" }, Manager.GetSFDScannerTreeFromPath(drive).Single().Value.Select(s => s.ConfigName).Distinct());

            // The same package saved again is reported as FileExist, and saving it keeps files
            // that scanners wrote back.
            Assert.Equal(IOReturnCodes.FileExist, Manager.IsSDFFolderExist(package, drive));
            Assert.Equal(IOReturnCodes.NoError, Manager.SaveSFDPackage(package, drive));
            Assert.True(File.Exists(writtenBack));

            package.Rules[0].EnableFirmwareDownload = false;
            // After the rule changes, the folder is reported as FILE_EXITS_WARNING, and saving
            // replaces the folder. Both the written-back file and the firmware, which is no longer
            // wanted, are gone afterwards.
            Assert.Equal(IOReturnCodes.FILE_EXITS_WARNING, Manager.IsSDFFolderExist(package, drive));
            Assert.Equal(IOReturnCodes.NoError, Manager.SaveSFDPackage(package, drive));
            Assert.False(File.Exists(writtenBack));
            Assert.False(File.Exists(Path.Combine(device, "PAAAJS00.DAT")));
        }

        [Fact]
        public void StagingFolderRefusesFirmwareThatDoesNotMatchItsPlugin()
        {
            string copy = Path.Combine(Folder("Firmware"), "DS4398.scnplg");
            // Copies the DS4308 plug-in with every "DS4308" replaced by "DS4398", so it is
            // imported as a separate plug-in.
            File.WriteAllText(copy, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Plugins", "DS4308-1.scnplg")).Replace("DS4308", "DS4398"));
            ScannerPlugInVersion plugin = TestEnvironment.ImportPlugin(copy);
            // The imported plug-in's files sit in a folder named after its full name, next to its
            // .scnplg file.
            string library = Path.Combine(Paths.ApplicationData, "Plug-ins", plugin.FullNameEx);
            try
            {
                // Appending one space changes the firmware file, so it no longer matches its
                // plug-in, and the staging save must return Corrupted.
                File.AppendAllText(Path.Combine(library, "PAAAJS00.DAT"), " ");

                Assert.Equal(IOReturnCodes.Corrupted, Manager.SaveSFDPackage(StagingPackage(plugin), Folder("BadDrive") + Path.DirectorySeparatorChar));
            }
            finally
            {
                // Removes the plug-in file and its folder, then reloads the list, so no later test
                // sees DS4398.
                File.Delete(library + ".scnplg");
                Directory.Delete(library, true);
                Manager.RefreshPluginList();
            }
        }

        [Fact]
        public void RemovableDrivesAreTheOnesTheMachineReports()
        {
            // The comparison keeps the order of DriveInfo.GetDrives. On a machine with no
            // removable drive, both lists are empty.
            Assert.Equal(DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Removable).Select(d => d.Name), Manager.GetRemovableFlashDriveList());
        }

        #endregion

        #region Staging package as configuration

        [Fact]
        public void EveryDeviceGroupOfAStagingPackageIsReachableFromItsParameterTree()
        {
            SMSPackage package = StagingPackage(TestEnvironment.ImportPlugin("DS4308-1.scnplg"));
            SMSRule unselected;
            package.AddNewRule(out unselected);

            // This package has two rules, and the second has no plug-in set.
            Scanner scanner = Manager.GetSFDScannerDOM(package);

            Assert.Equal(scanner.RawParameterDictionary.Values.OrderBy(p => int.Parse(p.ID)), Reachable(scanner.ScannerParameters).OrderBy(p => int.Parse(p.ID)));
            // All parameters together show exactly two distinct absolute paths.
            Assert.Equal(2, scanner.RawParameterDictionary.Values.Select(p => p.AbsolutePath).Distinct().Count());
        }

        #endregion

        #region Browse a staging drive

        [Fact]
        public void StagingFolderGivesOneRootWithTheOtherConfigurationsAsItsChildren()
        {
            ScannerPlugInVersion plugin = TestEnvironment.ImportPlugin("DS4308-1.scnplg");
            Scanner configuration = Manager.GetScanner(plugin);
            // Naming the configuration "Dock" lets the test recognise it as the tree's root after
            // browsing.
            configuration.ConfigName = "Dock";
            SMSPackage package = StagingPackage(plugin);
            package.Rules[0].ConfigFileSource = Path.Combine(Folder("Browse"), "Dock.scncfg");
            Assert.Equal(IOReturnCodes.Success, Manager.SaveScannerConfiguration(configuration, package.Rules[0].ConfigFileSource));
            string drive = Folder("BrowseDrive") + Path.DirectorySeparatorChar;
            Assert.Equal(IOReturnCodes.NoError, Manager.SaveSFDPackage(package, drive));
            // what two scanners wrote back after staging
            string device = Path.Combine(drive + GlobalConstants.STAGING_FLASH_DRIVE_STAGING_FILEPATH, "Staging_Files-Device Group 1");
            File.Copy(DataFile(Path.Combine("Staging_Files-ABC", "B.STGCFG")), Path.Combine(device, "S1002.STGCFG"));
            File.Copy(DataFile(Path.Combine("Staging_Files-ABC", "C.STGCFG")), Path.Combine(device, "S1003.STGCFG"));

            // Single: one staged package on the drive gives one root.
            KeyValuePair<RSMScanner, List<RSMScanner>> tree = Manager.GetSFDScannerTreeFromPath(drive).Single();

            Assert.Equal("Dock", tree.Key.ConfigName);
            // The root is repeated as the first child.
            Assert.Equal(tree.Key, tree.Value[0]);
            // Every other child points back to the root through ParentScannerID 1.
            Assert.All(tree.Value.Skip(1), s => Assert.Equal(1, s.ParentScannerID));
            // under Mono the root's own file comes back as a child too: its path is joined with a backslash, Directory.GetFiles joins with '/'
            Assert.Equal(new[] { "S1002", "S1003" }, tree.Value.Skip(1).Select(s => s.SerialNumber).Where(s => s != "").OrderBy(s => s));
            // a folder holding the device folders themselves, as the scanners left them
            Assert.Equal("S1001", Manager.GetSFDScannerTreeFromPath(DataFile("")).Single().Key.SerialNumber);
        }

        #endregion

        #region Error paths: missing plug-in, corrupt package

        [Fact]
        public void PackageWhosePluginIsNotInTheLibraryNamesIt()
        {
            // This plug-in was never imported, but it is marked available so both packages are
            // saved with it.
            ScannerPlugInVersion missing = new ScannerPlugInVersion() { Family = "DS9999", Name = "STANDARD", Revision = "R0001", IsAvailable = true };
            string folder = Folder("Missing");
            SMSPackage sms = Manager.GetSMSPackage();
            sms.Rules[0].Plugin = missing;
            // The save results are not checked; the test only relies on both files reopening.
            Manager.SaveSMSPackage(sms, Path.Combine(folder, "Missing.smspkg"), false);
            Manager.SaveSFDPackageToFile(StagingPackage(missing), Path.Combine(folder, "Missing.sfdpkg"), false);

            SMSPackage smsReopened = Manager.GetSMSPackage(Path.Combine(folder, "Missing.smspkg"), false);
            SMSPackage stagingReopened = Manager.GetSFDPackage(Path.Combine(folder, "Missing.sfdpkg"), false);

            // The two package kinds use different status values for the same missing plug-in. Both
            // name it as family, name and revision joined by dashes.
            Assert.Equal(SMSPackageStates.PkgDiscontinuedPluginBelow, smsReopened.Status);
            Assert.Equal("DS9999-STANDARD-R0001", smsReopened.PkgDiscontinuedPlugin);
            Assert.Equal(SMSPackageStates.PLUGIN_DISCONTINUED, stagingReopened.Status);
            Assert.Equal("DS9999-STANDARD-R0001", stagingReopened.PkgDiscontinuedPlugin);
        }

        [Fact]
        public void PackageSavedAgainKeepsThePluginItCarriesThatTheLibraryLacks()
        {
            string file = Path.Combine(Folder("Carried"), "Carried.smspkg");
            // The Carried.smspkg fixture holds a DS9998 plug-in that is not in the library. After
            // saving it to a new file, the plug-in file must still be inside.
            Manager.SaveSMSPackage(Manager.GetSMSPackage(DataFile("Carried.smspkg"), false), file, false);

            SMSPackage again = Manager.GetSMSPackage(file, false);

            Assert.Equal("DS9998-STANDARD-R0001.scnplg", again.Rules[0].PluginFilename);
            Assert.True(File.Exists(Path.Combine(again.ExtractedFilePath, again.GlobalData.PluginFolder, again.Rules[0].PluginFilename)));
        }

        [Fact]
        public void CorruptPackageFileIsNotFound()
        {
            string file = Path.Combine(Folder("Corrupt"), "Bad.pkg");
            // The file is plain text, not a zip archive. Both loaders are expected to report
            // FILE_NOT_FOUND rather than a separate corrupt status.
            File.WriteAllText(file, "not a zip archive");

            Assert.Equal(SMSPackageStates.FILE_NOT_FOUND, Manager.GetSMSPackage(file, false).Status);
            Assert.Equal(SMSPackageStates.FILE_NOT_FOUND, Manager.GetSFDPackage(file, false).Status);
        }

        #endregion

        #region Staging scanner lists

        [Fact]
        public void ExceptionScannersJoinTheUnsupportedStagingListWhenTheRegistrySaysSo()
        {
            TestEnvironment.ImportPlugin("MP6000.scnplg");
            // The registry key and the value name both come from application settings rather than
            // being fixed here.
            string key = Manager.Resources.GetSettingNode("/appconfig/settings/scanners/registry-location");
            string name = Manager.Resources.GetSettingNode("/appconfig/settings/scanners/show-exception-scanners-for-sfd");
            try
            {
                // Registry.SetValue creates the key and the value if they are missing.
                Registry.SetValue(key, name, "1");

                Assert.Contains("MP6000", Manager.GetOfflineSFDUnsupportedScannerList().Keys);
            }
            finally
            {
                // Sets the value to "0" whatever the outcome, so later tests see exception
                // scanners left out.
                Registry.SetValue(key, name, "0");
            }
        }

        #endregion
    }
}
