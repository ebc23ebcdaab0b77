/*
 * Tests drive the shared ApplicationManager against simulated scanners and check the statuses it
 * returns, the state the simulation records, and changes in the local machine registry. Each test
 * first calls Connect, which loads an XML file of scanners into ScannerSimulation and lists them
 * back through the manager's RSM control; tests then pick scanners by index, so their meaning
 * depends on the file's order. Simulated maps a listed scanner to its simulated counterpart by
 * serial number, so a test can inspect beeper codes, attributes or reboots the manager caused.
 * Registry tests create device keys and remove them in finally blocks. Plug-in tests import
 * plug-in files before connecting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using NGScannerCommunication;
using NGSolutionGlobals;
using Xunit;

namespace NGApplicationManager.Tests
{
    public class ScannerTests
    {
        /// <summary>
        /// Root of the USB device entries; tests create vendor and product subkeys under it in
        /// HKLM, which needs write access to that hive.
        /// </summary>
        private const string UsbDevicesKey = @"SYSTEM\CurrentControlSet\Enum\USB";

        /// <summary>
        /// The same manager instance is used by every test and by Connect, so event subscriptions
        /// and scanner state carry over between tests unless a test undoes them.
        /// </summary>
        private readonly ApplicationManager manager = TestEnvironment.Manager;

        /// <summary>Plugs in the scanners of the file and lists them as the program finds them.</summary>
        internal static List<RSMScanner> Connect(string file)
        {
            // The simulation is loaded before listing so that GetLocalScanners reports the
            // scanners of this file, in the order the tests index into.
            ScannerSimulation.Load(DataFile(file));
            return TestEnvironment.Manager.RSMControl.GetLocalScanners();
        }

        internal static string DataFile(string file)
        {
            // Resolves against the test binary folder, so "Connected.xml" becomes
            // <base>\Data\Scanners\Connected.xml.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Scanners", file);
        }

        private static SimulatedScanner Simulated(RSMScanner scanner)
        {
            // Single throws when no simulated scanner, or more than one, has this serial, so
            // serials must be unique within a data file.
            return ScannerSimulation.Scanners.Single(s => s.Serial == scanner.SerialNumber);
        }

        [Fact]
        public void LedAndBeeperFollowTheScannerState()
        {
            List<RSMScanner> scanners = Connect("Connected.xml");
            // Positions in Connected.xml: 0 and 1 are imagers, 2 a cradle, 3 a cordless scanner, 4
            // a scanner that does not answer.
            RSMScanner imager = scanners[0], cradle = scanners[2], cordless = scanners[3], mp6000 = scanners[4];

            manager.SetRSMScannerStateSync(imager, GlobalEnumerations.RSMScannerStates.Busy);
            manager.SetRSMScannerStateSync(cradle, GlobalEnumerations.RSMScannerStates.Busy);
            // The async calls return at once; their codes arrive later, which is why the imager's
            // list is polled further down.
            manager.SetRSMScannerStateAsync(imager, GlobalEnumerations.RSMScannerStates.Communication_Error);
            manager.SetRSMScannerStateAsync(scanners[1], GlobalEnumerations.RSMScannerStates.Communication_Error);

            // Only the first two codes come from the synchronous Busy call; later entries come
            // from the async error state.
            Assert.Equal(new[] { (int)BeeperLEDCode.Misc_RSM_Action_Code_Green_Blink_Fast, (int)BeeperLEDCode.Misc_RSM_Action_Code_Slow_Green_LED_Blink }, Simulated(imager).BeeperLEDCodes.Take(2));
            // The cradle gets model-specific codes looked up in LEDCodeMap rather than generic
            // BeeperLEDCode values, and nothing else.
            Assert.Equal(new[] { LEDCodeMap.GreenLEDBlinkFast["LS3578"], LEDCodeMap.HighMedLowHighMedLowBeeps["LS3578"] }, Simulated(cradle).BeeperLEDCodes);
            // SpinUntil polls for up to 5000 ms until the imager holds six codes, two from Busy
            // plus four from the async error state.
            Assert.True(SpinWait.SpinUntil(() => Simulated(imager).BeeperLEDCodes.Count == 6, 5000), "an RSM 2 scanner gets its state in the background");
            Assert.Equal((int)BeeperLEDCode.Misc_RSM_Action_Code_Red_LED_On, Simulated(imager).BeeperLEDCodes.Last());
            // Gives the async call for scanners[1] time to run, so the empty list below shows that
            // it sent no codes rather than that it had not finished yet.
            Thread.Sleep(300);
            Assert.Empty(Simulated(scanners[1]).BeeperLEDCodes);
            Assert.True(manager.IsBluetoothScanner(cordless));
            Assert.False(manager.IsBluetoothScanner(cradle));
            Assert.True(manager.IsSlowScanner(mp6000));
            Assert.False(manager.IsSlowScanner(imager));
        }

        [Fact]
        public void ScannerThatDoesNotAnswer()
        {
            RSMScanner mp6000 = Connect("Connected.xml")[4];

            // A scanner that does not answer reports a failed response rather than throwing, and a
            // null scanner reports ScannerInexistant even with an empty code list.
            Assert.Equal(RSMStatus.RSM_NO_RESPONSE_FAILED, manager.ScannerFlashBeep(mp6000, new List<BeeperLEDCode> { BeeperLEDCode.Misc_RSM_Action_Code_Red_LED_On }, TimeSpan.Zero));
            Assert.Equal(RSMStatus.ProgrammingError, manager.RefreshConfigName(ref mp6000));
            Assert.False(manager.IsScannerAlive(mp6000));
            Assert.Equal(RSMStatus.ScannerInexistant, manager.ScannerFlashBeep(null, new List<BeeperLEDCode>(), TimeSpan.Zero));
        }

        [Fact]
        public void ConfigNameWrittenOnTheScannerReadsBack()
        {
            RSMScanner imager = Connect("Connected.xml")[0];

            // The name goes to the scanner first; RefreshConfigName reads it back into imager
            // through ref.
            manager.SetConfigName("Line1", imager);
            RSMStatus status = manager.RefreshConfigName(ref imager);

            Assert.Equal(RSMStatus.OK, status);
            // Trim is needed because the scanner stores the name space-padded to 16 characters, as
            // the Line7 check further down shows.
            Assert.Equal("Line1", imager.ConfigName.Trim());
            Assert.True(imager.IsRSM2);
        }

        [Fact]
        public void UnknownAttribute()
        {
            List<RSMScanner> scanners = Connect("Connected.xml");
            RSMScanner cradle = scanners[2];

            // Refreshing the cradle's name yields ProgrammingError, the same status as the scanner
            // that does not answer.
            Assert.Equal(RSMStatus.ProgrammingError, manager.RefreshConfigName(ref cradle));
            Assert.False(manager.IsMultipoint(scanners[0]));
        }

        [Fact]
        public void AliveAndMultipoint()
        {
            List<RSMScanner> scanners = Connect("Connected.xml");
            RSMScanner imager = scanners[0], cradle = scanners[2];

            Assert.True(manager.IsScannerAlive(imager));
            Assert.True(manager.IsMultipoint(cradle));
            Assert.False(manager.IsBluetoothScannersFirmwareDownloadReady(scanners));
            // With false, multipoint is off only until the next reboot; with true, as below, it
            // stays off after RebootAllScanners.
            Assert.True(manager.DisableMultipoint(cradle, false));
            Assert.False(manager.IsMultipoint(cradle));
            // Firmware download readiness follows the cradle: false while it is multipoint, true
            // once multipoint is off.
            Assert.True(manager.IsBluetoothScannersFirmwareDownloadReady(scanners));
            manager.RebootAllScanners();
            Assert.True(manager.IsMultipoint(cradle));
            manager.DisableMultipoint(cradle, true);
            manager.RebootAllScanners();
            Assert.False(manager.IsMultipoint(cradle));
        }

        [Fact]
        public void ImagingScannerOfACradleIsTheScannerItHolds()
        {
            List<RSMScanner> scanners = Connect("Connected.xml");
            // Each wrapper carries the scanner's ParentScannerID, which is how
            // SelectImagingScanner finds the scanner a cradle holds.
            ObservableCollection<ScannerEx> list = new ObservableCollection<ScannerEx>(scanners.Select(s => new ScannerEx { ParentScannerID = s.ParentScannerID, Scanner = s }));

            // The cradle at index 2 resolves to the cordless scanner at index 3, while a scanner
            // without a held scanner resolves to itself.
            Assert.Same(scanners[3], manager.SelectImagingScanner(scanners[2], list));
            Assert.Same(scanners[0], manager.SelectImagingScanner(scanners[0], list));
            Assert.Equal("LS3578-FZBU0100UR", scanners[2].SecondaryModel);
        }

        [Fact]
        public void RebootStopAutoSwitchingAndRegistryCleanUpReachTheDriver()
        {
            List<RSMScanner> scanners = Connect("Connected.xml");
            // Switching auto switching on first lets the assert below show that
            // StopHostAutoSwitching turned it off.
            manager.RSMControl.SetCoreScannerAutoSwitching(true);
            string devices = UsbDevicesKey + @"\VID_05E0&PID_1900";
            foreach (string serial in new[] { "T4308A", "GONE1", "GONE2" })
            {
                // Close releases each new key handle at once; T4308A is expected to survive the
                // clean-up and the GONE entries to be removed.
                Registry.LocalMachine.CreateSubKey(devices + @"\" + serial).Close();
            }
            try
            {
                manager.RebootAllScanners();
                manager.StopHostAutoSwitching();
                manager.StartRegistryCleanUp();

                // One reboot for each of the first four simulated scanners and none for the fifth,
                // taken in ScannerSimulation's order.
                Assert.Equal(new[] { 1, 1, 1, 1, 0 }, ScannerSimulation.Scanners.Select(s => s.Reboots));
                Assert.False(ScannerSimulation.AutoSwitching);
                // Key names are upper-cased before comparing, so the case stored in the registry
                // does not matter.
                Assert.Equal(new[] { "T4308A" }, Registry.LocalMachine.OpenSubKey(devices).GetSubKeyNames().Select(s => s.ToUpperInvariant()));
            }
            finally
            {
                // Runs even when an assert fails, so later tests do not see these device entries.
                Registry.LocalMachine.DeleteSubKeyTree(devices);
            }
        }

        [Fact]
        public void TooManyScannerEntriesInRegistryIsCheckedAtEveryNthConnect()
        {
            // the registry trigger count and interval as the code has them when the registry sets none
            const int triggerCount = 300, interval = 42;
            // A separate product key, so the test can add and remove its own entries as a whole.
            string devices = UsbDevicesKey + @"\VID_05E0&PID_1200";
            Connect("Plain.xml");
            List<int> warnings = new List<int>();
            int connects = 0;
            // The lambda captures connects, so each warning records the loop count at which it was
            // raised.
            EventHandler warning = (sender, e) => warnings.Add(connects);
            // Each discovery signals this event, and the loop waits on it so that connects are
            // counted strictly one at a time.
            AutoResetEvent found = new AutoResetEvent(false);
            RSMScannerDiscoveryEventHandler discovered = (sender, e) => found.Set();
            // Both handlers are removed in finally, since the event manager and RSM control
            // outlive this test.
            NGEvents.GetManager().TooManyScannerEntriesInRegistry += warning;
            manager.RSMControl.ScannersFound += discovered;
            try
            {
                for (connects = 1; connects <= 3 * interval; connects++)
                {
                    if (connects == interval + 1)
                    {
                        // a check has run on the connected scanners alone; now devices plugged in before, up to the trigger count, then one more
                        using (RegistryKey usb = Registry.LocalMachine.OpenSubKey(UsbDevicesKey))
                        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(devices))
                        {
                            // Counts every existing device entry under all USB keys that share the
                            // vendor prefix. With 5 present, the loop below creates GONE5 to
                            // GONE299, 295 keys, bringing the total to exactly 300.
                            int present = usb.GetSubKeyNames().Where(k => k.StartsWith("VID_05E0", StringComparison.OrdinalIgnoreCase)).Sum(k => usb.OpenSubKey(k).GetSubKeyNames().Length);
                            for (int i = present; i < triggerCount; i++)
                            {
                                key.CreateSubKey("GONE" + i).Close();
                            }
                        }
                        // At exactly the trigger count the check stays false; one more entry,
                        // GONE300, makes it true, so the limit is strictly greater than the
                        // trigger count.
                        Assert.False(manager.IsTooManyScannerEntriesInRegistry());
                        Registry.LocalMachine.CreateSubKey(devices + @"\GONE" + triggerCount).Close();
                        Assert.True(manager.IsTooManyScannerEntriesInRegistry());
                    }
                    // A fresh Guid for every request; the 5000 ms wait fails the test if discovery
                    // does not complete.
                    manager.RSMControl.GetLocalScannersAsync(Guid.NewGuid());
                    Assert.True(found.WaitOne(5000));
                }
                // In 3 × 42 = 126 connects only two warnings are expected: the first after the
                // registry was filled at connect 43, the second exactly 42 connects later.
                Assert.Equal(2, warnings.Count);
                Assert.True(warnings[0] > interval);
                Assert.Equal(interval, warnings[1] - warnings[0]);
            }
            finally
            {
                NGEvents.GetManager().TooManyScannerEntriesInRegistry -= warning;
                manager.RSMControl.ScannersFound -= discovered;
                Registry.LocalMachine.DeleteSubKeyTree(devices);
            }
        }

        [Fact]
        public void ComPortsOfTheHostComeBackSorted()
        {
            // Expects the host's serial port names sorted with the default string ordering.
            Assert.Equal(System.IO.Ports.SerialPort.GetPortNames().OrderBy(p => p), manager.GetCOMPortList());
        }

        #region Configurations read through a plug-in

        /// <summary>Installs the plug-ins of Data/Scanners and plugs in the scanners of Imagers.xml: DS2208 A, B (R0003's firmware), C (older firmware), a DS4308, two RS-232 scanners.</summary>
        private List<RSMScanner> ConnectImagers()
        {
            // Plug-ins are imported before connecting, so the Imagers.xml scanners can be read
            // through them.
            TestEnvironment.ImportPlugin("../Scanners/DS2208.scnplg");
            TestEnvironment.ImportPlugin("../Scanners/LS4208.scnplg");
            return Connect("Imagers.xml");
        }

        [Fact]
        public void UsbScannerConfigurationIsReadThroughItsPlugin()
        {
            RSMScanner imager = ConnectImagers()[0];

            Scanner configuration = manager.GetScanner(imager);

            Assert.Equal(GlobalEnumerations.ScannerObjectStates.OK, configuration.State);
            Assert.Equal("Line7", configuration.ConfigName);
            // The simulated attribute 616 holds the name read into the configuration, space-padded
            // to 16 characters.
            Assert.Equal("Line7".PadRight(16), Simulated(imager).Attributes["616"].StoredValue);
            // Pairs parameter ids with their expected current values: 1 is "0", 8 is "1", 140 is
            // "2" and 669 is "5".
            Assert.Equal(new[] { "0", "1", "2", "5" }, new[] { "1", "8", "140", "669" }.Select(id => configuration.RawParameterDictionary[id].CurrentValue.Value));
        }

        [Fact]
        public void UsbScannerThatDoesNotAnswerGivesNoConfiguration()
        {
            RSMScanner imager = ConnectImagers()[0];
            // Silencing the simulated scanner makes parameter reading fail, which GetScanner
            // reports through State instead of throwing.
            Simulated(imager).Answers = false;

            Assert.Equal(GlobalEnumerations.ScannerObjectStates.PARAM_RETREVE_FAILED, manager.GetScanner(imager).State);
        }

        [Fact]
        public void CradleConfigurationTakesTheValuesOfTheScannerItHolds()
        {
            TestEnvironment.ImportPlugin("DS8178.scnplg");
            List<RSMScanner> scanners = Connect("Cradle.xml");
            RSMScanner cradle = scanners[0];
            // The cradle is linked by hand to the scanner it holds before reading, so the
            // configuration can take that scanner's values.
            cradle.SecondaryScanner = scanners[1];

            Scanner configuration = manager.GetScanner(cradle);

            Assert.Equal(GlobalEnumerations.ScannerObjectStates.OK, configuration.State);
            Assert.Equal(new[] { "0", "2" }, new[] { "1", "140" }.Select(id => configuration.RawParameterDictionary[id].CurrentValue.Value));
        }

        [Fact]
        public void Rs232ScannerConfigurationIsReadAndThePortReleased()
        {
            ConnectImagers();
            SPCIScanner rs232 = new SPCIScanner { Firmware = "NBRMSAAX" };
            List<ScannerPlugIn> plugins = manager.GetSPCIPluginList(rs232);
            // Single requires exactly one plug-in to match this firmware.
            rs232.PlugIn = plugins.Single().LatestPlugIn;

            // Reading twice shows that the first read left the port usable; the PortOpen check
            // below shows it was closed afterwards.
            Scanner first = manager.GetScanner(rs232), second = manager.GetScanner(rs232);

            Assert.Equal("LS4208-RS232", plugins[0].LatestPlugIn.PluginName);
            Assert.Equal(GlobalEnumerations.ScannerObjectStates.OK, second.State);
            Assert.Equal("Untitled RS232", first.ConfigName);
            Assert.Equal(new[] { "0", "1" }, new[] { "1", "140" }.Select(id => first.RawParameterDictionary[id].CurrentValue.Value));
            Assert.False(ScannerSimulation.RS232Scanners[0].PortOpen);
            // With this firmware string the same plug-in gives a FileCorrupt state instead of a
            // configuration.
            rs232.Firmware = "NBRMSAAY";
            Assert.Equal(GlobalEnumerations.ScannerObjectStates.FileCorrupt, manager.GetScanner(rs232).State);
        }

        [Fact]
        public void ImagingSettingsWrittenToTheScannerReadBack()
        {
            RSMScanner imager = ConnectImagers()[0];
            Scanner configuration = manager.GetScanner(imager);
            configuration.RawParameterDictionary["669"].SetCurrentValue("7");
            configuration.RawParameterDictionary["298"].SetCurrentValue("0");

            // The true argument is passed along with the changes; after the reboot, a fresh read
            // shows both values were kept on the scanner.
            Assert.Equal(RSMStatus.Success, manager.LoadImageSettings(imager, configuration, true));
            manager.RebootAllScanners();
            Scanner reread = manager.GetScanner(imager);

            Assert.Equal(new[] { "7", "0" }, new[] { "669", "298" }.Select(id => reread.RawParameterDictionary[id].CurrentValue.Value));
        }

        [Fact]
        public void GroupOfOneFamilyTakesTheLowestFirmware()
        {
            List<RSMScanner> scanners = ConnectImagers();
            RSMScanner oldest;

            // The first three scanners are one family; the call returns true and picks scanner C,
            // the one with the older firmware.
            Assert.True(manager.CompareRSMScanners(scanners.Take(3).ToList(), out oldest));
            Assert.Equal("T2208C", oldest.SerialNumber);
            // Scanner C together with the model at index 3 is not one family, so the call returns
            // false.
            Assert.False(manager.CompareRSMScanners(scanners.Skip(2).Take(2).ToList(), out oldest));
        }

        [Fact]
        public void ScannersOfOneModelAreOneOnlineEntryWithTheirPlugin()
        {
            RSMScanner imager = ConnectImagers()[0];

            Dictionary<string, ScannerPlugIn> online = manager.GetOnlineScannerList();

            // Several connected scanners of one model give a single online entry, keyed without a
            // revision.
            Assert.Equal(new[] { "DS2208-STANDARD" }, online.Keys.Where(k => k.StartsWith("DS2208")));
            Assert.Equal("DS2208-STANDARD-R0003", online["DS2208-STANDARD"].LatestPlugIn.FullNameEx);
            Assert.Equal("DS2208", manager.GetSupportedPlugin(imager).LatestPlugIn.Family);
        }

        [Fact]
        public void ConfigurationFitsAConnectedScannerOfItsModel()
        {
            List<RSMScanner> scanners = ConnectImagers();
            // A configuration built from the plug-in alone rather than read from a scanner.
            Scanner configuration = manager.GetScanner(scanners[0].PlugIn);
            // Taken before the compatibility checks so the last assert can show that they leave
            // the plug-in's Models list unchanged.
            int models = configuration.Plugin.Models.Count;
            SPCIScanner rs232 = new SPCIScanner { Firmware = "NBRMSAAX" };
            // An in-memory plug-in version for a single model that is upgraded through a
            // configuration barcode.
            ScannerPlugInVersion barcodeUpgrade = new ScannerPlugInVersion { Models = { "DS2208-SR00007ZZWW" }, Revision = "R0003", FirmwareDownloadCapability = GlobalEnumerations.FirmwareDownloadCapabilities.UsingUpgradeConfigurationBarcode };

            Assert.Equal(GlobalEnumerations.ConfigurationCompatibilities.Same_Will_be_Uploaded, manager.RSMScannerCompatibility(scanners[0], configuration));
            Assert.Equal(GlobalEnumerations.ConfigurationCompatibilities.Different_Primary_Model_not_Upgradable, manager.RSMScannerCompatibility(scanners[3], configuration));
            Assert.Equal(GlobalEnumerations.ConfigurationCompatibilities.Same_Will_be_Uploaded, manager.RSMScannerCompatibility(scanners[0], barcodeUpgrade));
            Assert.Equal(GlobalEnumerations.ConfigurationCompatibilities.Different_Primary_Model_not_Upgradable, manager.RSMScannerCompatibility(scanners[3], barcodeUpgrade));
            Assert.Equal(GlobalEnumerations.ConfigurationCompatibilities.Different_Primary_Model_not_Upgradable, manager.RSMScannerCompatibility(scanners[0], configuration.Plugin));
            Assert.Equal(GlobalEnumerations.ConfigurationCompatibilities.Different_Primary_Model_not_Upgradable, manager.SPCIScannerCompatibility(rs232, configuration));
            Assert.Equal(GlobalEnumerations.ConfigurationCompatibilities.Same_Will_be_Uploaded, manager.SPCIScannerCompatibility(rs232, manager.GetScanner(manager.GetSPCIPluginList(rs232)[0].LatestPlugIn)));
            Assert.Equal(models, configuration.Plugin.Models.Count);
        }

        [Fact]
        public void ScanToneFromAFileIsSetSavedAndResetOnTheScanner()
        {
            RSMScanner imager = ConnectImagers()[0];
            Scanner configuration = manager.GetScanner(imager);
            // Single throws unless the configuration has exactly one group with the SCAN-TONE UI
            // type.
            ParameterGroup tone = configuration.ScannerParameters.Select(i => i.Item).OfType<ParameterGroup>().Single(g => g.UIType == "SCAN-TONE");
            string wave = ToneFile("tone.wav", "RIFF", 1024), saved = Path.Combine(TestEnvironment.Root, "saved.wav");

            // The 1024-byte WAV file is accepted; saving it back must give the same bytes.
            Assert.Equal(GlobalEnumerations.ScanToneStates.SET_OKAY, manager.ScanTone.SetScanTone(ref tone, configuration, wave));
            Assert.Equal(GlobalEnumerations.IOReturnCodes.SUCCESS, manager.ScanTone.SaveScanToneToFile(tone, saved, true));
            Assert.Equal(File.ReadAllBytes(wave), File.ReadAllBytes(saved));
            // Setting the dependent parameters changes parameter 145 to "3".
            Assert.Equal(GlobalEnumerations.ScanToneStates.SET_OKAY, manager.ScanTone.SetDependentParametersForScanTone(tone, configuration));
            Assert.Equal("3", configuration.RawParameterDictionary["145"].CurrentValue.Value);
            // Resetting sets simulated attribute 1351 to "1" and returns parameter 1350 to "0x00".
            Assert.Equal(GlobalEnumerations.ScanToneStates.SET_OKAY, manager.ScanTone.ResetScanTone(ref tone, imager));
            Assert.Equal("1", Simulated(imager).Attributes["1351"].Value);
            Assert.Equal("0x00", configuration.RawParameterDictionary["1350"].CurrentValue.Value);
        }

        [Fact]
        public void ToneFileOfTheWrongFormatOrSizeIsRefused()
        {
            Scanner configuration = manager.GetScanner(ConnectImagers()[0]);
            ParameterGroup tone = configuration.ScannerParameters.Select(i => i.Item).OfType<ParameterGroup>().Single(g => g.UIType == "SCAN-TONE");

            // An ID3 header is refused as the wrong format, and a 3000-byte WAV as too large, so
            // the size limit lies between 1024 and 3000 bytes.
            Assert.Equal(GlobalEnumerations.ScanToneStates.WRONG_FORMAT, manager.ScanTone.SetScanTone(ref tone, configuration, ToneFile("tone.mp3", "ID3\u0003", 1024)));
            Assert.Equal(GlobalEnumerations.ScanToneStates.LARGE_FILE, manager.ScanTone.SetScanTone(ref tone, configuration, ToneFile("long.wav", "RIFF", 3000)));
            // Neither refused file changes parameter 1350.
            Assert.Equal("0x00", configuration.RawParameterDictionary["1350"].CurrentValue.Value);
        }

        /// <summary>A file of the size that starts as a RIFF/WAVE file does when header is "RIFF".</summary>
        private static string ToneFile(string name, string header, int size)
        {
            // The file is zero-filled to the requested size before the header is copied in.
            byte[] data = new byte[size];
            // A four-character header plus four size bytes plus "WAVEfmt " makes 16 bytes; the
            // size bytes read as 1024 in little-endian order whatever the file's real size. A size
            // under 16 makes CopyTo throw.
            System.Text.Encoding.ASCII.GetBytes(header + "\u0000\u0004\u0000\u0000WAVEfmt ").CopyTo(data, 0);
            // The filler starts after the 16-byte header so it never overwrites it.
            for (int i = 16; i < size; i++)
            {
                // The cast keeps the low byte: index 40 gives 280, stored as 24.
                data[i] = (byte)(i * 7);
            }
            // The file is written under TestEnvironment.Root, and the caller gets its full path.
            string path = Path.Combine(TestEnvironment.Root, name);
            File.WriteAllBytes(path, data);
            return path;
        }

        #endregion
    }
}
