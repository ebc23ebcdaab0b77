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
        private const string UsbDevicesKey = @"SYSTEM\CurrentControlSet\Enum\USB";

        private readonly ApplicationManager manager = TestEnvironment.Manager;

        /// <summary>Plugs in the scanners of the file and lists them as the program finds them.</summary>
        internal static List<RSMScanner> Connect(string file)
        {
            ScannerSimulation.Load(DataFile(file));
            return TestEnvironment.Manager.RSMControl.GetLocalScanners();
        }

        internal static string DataFile(string file)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Scanners", file);
        }

        private static SimulatedScanner Simulated(RSMScanner scanner)
        {
            return ScannerSimulation.Scanners.Single(s => s.Serial == scanner.SerialNumber);
        }

        [Fact]
        public void LedAndBeeperFollowTheScannerState()
        {
            List<RSMScanner> scanners = Connect("Connected.xml");
            RSMScanner imager = scanners[0], cradle = scanners[2], cordless = scanners[3], mp6000 = scanners[4];

            manager.SetRSMScannerStateSync(imager, GlobalEnumerations.RSMScannerStates.Busy);
            manager.SetRSMScannerStateSync(cradle, GlobalEnumerations.RSMScannerStates.Busy);
            manager.SetRSMScannerStateAsync(imager, GlobalEnumerations.RSMScannerStates.Communication_Error);
            manager.SetRSMScannerStateAsync(scanners[1], GlobalEnumerations.RSMScannerStates.Communication_Error);

            Assert.Equal(new[] { (int)BeeperLEDCode.Misc_RSM_Action_Code_Green_Blink_Fast, (int)BeeperLEDCode.Misc_RSM_Action_Code_Slow_Green_LED_Blink }, Simulated(imager).BeeperLEDCodes.Take(2));
            Assert.Equal(new[] { LEDCodeMap.GreenLEDBlinkFast["LS3578"], LEDCodeMap.HighMedLowHighMedLowBeeps["LS3578"] }, Simulated(cradle).BeeperLEDCodes);
            Assert.True(SpinWait.SpinUntil(() => Simulated(imager).BeeperLEDCodes.Count == 6, 5000), "an RSM 2 scanner gets its state in the background");
            Assert.Equal((int)BeeperLEDCode.Misc_RSM_Action_Code_Red_LED_On, Simulated(imager).BeeperLEDCodes.Last());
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

            Assert.Equal(RSMStatus.RSM_NO_RESPONSE_FAILED, manager.ScannerFlashBeep(mp6000, new List<BeeperLEDCode> { BeeperLEDCode.Misc_RSM_Action_Code_Red_LED_On }, TimeSpan.Zero));
            Assert.Equal(RSMStatus.ProgrammingError, manager.RefreshConfigName(ref mp6000));
            Assert.False(manager.IsScannerAlive(mp6000));
            Assert.Equal(RSMStatus.ScannerInexistant, manager.ScannerFlashBeep(null, new List<BeeperLEDCode>(), TimeSpan.Zero));
        }

        [Fact]
        public void ConfigNameWrittenOnTheScannerReadsBack()
        {
            RSMScanner imager = Connect("Connected.xml")[0];

            manager.SetConfigName("Line1", imager);
            RSMStatus status = manager.RefreshConfigName(ref imager);

            Assert.Equal(RSMStatus.OK, status);
            Assert.Equal("Line1", imager.ConfigName.Trim());
            Assert.True(imager.IsRSM2);
        }

        [Fact]
        public void UnknownAttribute()
        {
            List<RSMScanner> scanners = Connect("Connected.xml");
            RSMScanner cradle = scanners[2];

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
            Assert.True(manager.DisableMultipoint(cradle, false));
            Assert.False(manager.IsMultipoint(cradle));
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
            ObservableCollection<ScannerEx> list = new ObservableCollection<ScannerEx>(scanners.Select(s => new ScannerEx { ParentScannerID = s.ParentScannerID, Scanner = s }));

            Assert.Same(scanners[3], manager.SelectImagingScanner(scanners[2], list));
            Assert.Same(scanners[0], manager.SelectImagingScanner(scanners[0], list));
            Assert.Equal("LS3578-FZBU0100UR", scanners[2].SecondaryModel);
        }

        [Fact]
        public void RebootStopAutoSwitchingAndRegistryCleanUpReachTheDriver()
        {
            List<RSMScanner> scanners = Connect("Connected.xml");
            manager.RSMControl.SetCoreScannerAutoSwitching(true);
            string devices = UsbDevicesKey + @"\VID_05E0&PID_1900";
            foreach (string serial in new[] { "T4308A", "GONE1", "GONE2" })
            {
                Registry.LocalMachine.CreateSubKey(devices + @"\" + serial).Close();
            }
            try
            {
                manager.RebootAllScanners();
                manager.StopHostAutoSwitching();
                manager.StartRegistryCleanUp();

                Assert.Equal(new[] { 1, 1, 1, 1, 0 }, ScannerSimulation.Scanners.Select(s => s.Reboots));
                Assert.False(ScannerSimulation.AutoSwitching);
                Assert.Equal(new[] { "T4308A" }, Registry.LocalMachine.OpenSubKey(devices).GetSubKeyNames().Select(s => s.ToUpperInvariant()));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(devices);
            }
        }

        [Fact]
        public void TooManyScannerEntriesInRegistryIsCheckedAtEveryNthConnect()
        {
            // the registry trigger count and interval as the code has them when the registry sets none
            const int triggerCount = 300, interval = 42;
            string devices = UsbDevicesKey + @"\VID_05E0&PID_1200";
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(devices))
            {
                for (int i = 0; i < triggerCount; i++)
                {
                    key.CreateSubKey("GONE" + i).Close();
                }
            }
            Connect("Plain.xml");
            List<int> warnings = new List<int>();
            int connects = 0;
            EventHandler warning = (sender, e) => warnings.Add(connects);
            AutoResetEvent found = new AutoResetEvent(false);
            RSMScannerDiscoveryEventHandler discovered = (sender, e) => found.Set();
            NGEvents.GetManager().TooManyScannerEntriesInRegistry += warning;
            manager.RSMControl.ScannersFound += discovered;
            try
            {
                Assert.False(manager.IsTooManyScannerEntriesInRegistry());
                Registry.LocalMachine.CreateSubKey(devices + @"\GONE" + triggerCount).Close();
                Assert.True(manager.IsTooManyScannerEntriesInRegistry());

                for (connects = 1; connects <= 2 * interval; connects++)
                {
                    manager.RSMControl.GetLocalScannersAsync(Guid.NewGuid());
                    Assert.True(found.WaitOne(5000));
                }
                Assert.Equal(2, warnings.Count);
                Assert.Equal(interval, warnings[1] - warnings[0]);
            }
            finally
            {
                NGEvents.GetManager().TooManyScannerEntriesInRegistry -= warning;
                manager.RSMControl.ScannersFound -= discovered;
                Registry.LocalMachine.DeleteSubKeyTree(devices);
            }
        }
    }
}
