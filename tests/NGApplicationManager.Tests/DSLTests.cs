/*
 * Runs mass configuration against simulated scanners loaded from the DSL data files. Refresh
 * imports the plug-ins, loads a simulation file, starts an online list refresh and waits for the
 * discovery event. Online then looks up scanners by serial in the flattened online tree. Tests
 * create configuration load or firmware download jobs for those scanners and check errors, targets
 * and busy state. Configuration supplies the files by saving a default configuration of an
 * imported plug-in.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using NGScannerCommunication;
using NGSolutionGlobals;
using NGValidator;
using Xunit;

namespace NGApplicationManager.Tests
{
    /// <summary>
    /// Mass configuration on the scanners of Data/DSL: Alike.xml (DS2208 A2208 with firmware 003 and B2208 with 002, a
    /// DS4308, a CR8178 cradle holding a DS8178), Pair.xml (two DS2208 with firmware 003), Mdf.xml (a DS3678 with a
    /// newer firmware than its plug-in's).
    /// </summary>
    public class DSLTests
    {
        private static ApplicationManager Manager
        {
            get { return TestEnvironment.Manager; }
        }

        private static DSLManager DSL
        {
            get { return Manager.DSL; }
        }

        /// <summary>Plugs in the scanners of the file (none: as they are) and waits for the refreshed tree.</summary>
        private static void Refresh(string file, bool clean)
        {
            TestEnvironment.ImportPlugin("../Scanners/DS2208.scnplg");
            TestEnvironment.ImportPlugin("DS4308-1.scnplg");
            TestEnvironment.ImportPlugin("DS8178.scnplg");
            // A null file keeps the simulated scanners already loaded, which is how tests refresh
            // after removing one from ScannerSimulation.Scanners.
            if (file != null)
            {
                ScannerSimulation.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "DSL", file));
            }
            using (ManualResetEventSlim found = new ManualResetEventSlim())
            {
                // The handler is attached before the refresh starts, so a quick discovery is not
                // missed. The finally block detaches it so that a later event cannot call Set on
                // the disposed wait handle.
                RSMScannerDiscoveryEventHandler discovered = (sender, e) => found.Set();
                Manager.RSMControl.ScannersFound += discovered;
                try
                {
                    if (clean)
                    {
                        DSL.RefreshOnlineScannerListAsync(true);
                    }
                    else
                    {
                        DSL.RefreshOnlineScannerListAsync();
                    }
                    // Wait returns false after five seconds without a ScannersFound event, which
                    // fails the test instead of hanging it.
                    Assert.True(found.Wait(5000));
                }
                finally
                {
                    Manager.RSMControl.ScannersFound -= discovered;
                }
            }
        }

        private static IEnumerable<ScannerEx> Tree(IEnumerable<CascadedModel> nodes)
        {
            // The flattening is depth first with each node before its children, so a cradle comes
            // right before the scanner it holds. Any Item that is not a ScannerEx makes the cast
            // throw.
            return nodes.SelectMany(n => new[] { (ScannerEx)n.Item }.Concat(Tree(n.Children)));
        }

        private static ObservableCollection<ScannerEx> Online(params string[] serials)
        {
            // Single fails when a serial is missing or appears twice. The result keeps the
            // argument order, and passing no serials gives an empty collection.
            return new ObservableCollection<ScannerEx>(serials.Select(serial => Tree(DSL.OnlineScannerTree).Single(s => s.SerialNumber == serial)));
        }

        private static string Configuration(string plugin, string name)
        {
            Directory.CreateDirectory(Path.Combine(TestEnvironment.Root, "DSL"));
            string path = Path.Combine(TestEnvironment.Root, "DSL", name);
            Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, Manager.SaveScannerConfiguration(Manager.GetScanner(TestEnvironment.ImportPlugin(plugin)), path));
            return path;
        }

        private static IEnumerable<string> Serials(ReportConfigData data, string status)
        {
            // Status is matched exactly, so callers must pass the same text the report uses, such
            // as the Connected resource.
            return data.ReportScanItem.Cast<RSMScanner>().Where(s => s.Status == status).Select(s => s.SerialNumber);
        }

        [Fact]
        public void RefreshListsTheScannersWithCradlesHoldingTheirScanners()
        {
            Refresh("Alike.xml", true);

            Assert.Same(DSLManager.Instance, DSL);
            // Five scanners are counted online although the tree has four top-level nodes; the
            // fifth is the scanner held by the cradle.
            Assert.Equal(5, DSL.OnlineScannerCount);
            Assert.Equal(new[] { "A2208", "B2208", "C4308", "D8178" }, DSL.OnlineScannerTree.Select(n => ((ScannerEx)n.Item).SerialNumber));
            Assert.Equal("E8178", ((ScannerEx)DSL.OnlineScannerTree[3].Children.Single().Item).SerialNumber);
            Assert.Equal("Line7", Online("A2208")[0].ConfigurationName.Trim());
        }

        [Fact]
        public void ScannersOfOnePlugInAreSimilar()
        {
            Refresh("Alike.xml", true);
            DSL.CheckforSimilarScanners();
            Assert.False(DSL.IsAllSimilar);
            // Without arguments the check covers every online scanner. A2208 with B2208 counts as
            // similar, and B2208 with C4308 does not.
            DSL.CheckforSimilarScanners(Online("A2208", "B2208"));
            Assert.True(DSL.IsAllSimilar);
            DSL.CheckforSimilarScanners(Online("B2208", "C4308"));
            Assert.False(DSL.IsAllSimilar);

            Refresh("Pair.xml", true);
            DSL.CheckforSimilarScanners();
            Assert.True(DSL.IsAllSimilar);
        }

        [Fact]
        public void OneConfigurationGoesIntoCompatibleScannersWhichAreThenBusy()
        {
            Refresh("Alike.xml", true);
            string configuration = Configuration("../Scanners/DS2208.scnplg", "ds2208.scncfg");
            // ClearDSLData in the finally block undoes this even when an assertion fails, so later
            // tests do not inherit the DSL data.
            Manager.SetDSLData(DSL);
            try
            {
                DSLScannerJob job = DSL.CheckScannerListAndCreateJobForConfigLoad(Online("A2208", "B2208"), configuration);

                Assert.False(job.IsError);
                Assert.Equal(new[] { "A2208", "B2208" }, job.TargetScannerList.Select(s => s.SerialNumber));
                Assert.True(job.IsMultipleScanners);
                Assert.Equal(configuration, job.ConfigFilename);
                Assert.Equal("DS2208-SR00007ZZWW", job.ScannerObject.Model);
                // Creating the job marks its targets busy, and other scanners stay free. The
                // cradle job then also makes its held scanner E8178 busy.
                Assert.True(Manager.IsScannerBusy(Online("B2208")[0].ID));
                Assert.False(Manager.IsScannerBusy(Online("C4308")[0].ID));
                Assert.False(Manager.IsScannerBusy(Online("E8178")[0].ID));
                DSLScannerJob cradle = DSL.CheckScannerListAndCreateJobForConfigLoad(Online("D8178"), Configuration("DS8178.scnplg", "ds8178.scncfg"));
                Assert.Equal(new[] { "D8178" }, cradle.TargetScannerList.Select(s => s.SerialNumber));
                Assert.True(Manager.IsScannerBusy(Online("E8178")[0].ID));
            }
            finally
            {
                Manager.ClearDSLData();
            }
        }

        [Theory]
        [InlineData("Alike.xml", "A2208 C4308", "../Scanners/DS2208.scnplg", "", "", DSLScannerJobErrorTypes.ScannersIncomaptible)]
        [InlineData("Alike.xml", "A2208", "../Scanners/DS2208.scnplg", "DS2208-STANDARD", "DS2299-STANDARD", DSLScannerJobErrorTypes.ConfigFileInvalidMDF)]
        [InlineData("Alike.xml", "A2208", "../Codecs/DS3678.scnplg", "<value>0x01 0x00 0x00</value>", "<value>0x01 0x00 0x55</value>", DSLScannerJobErrorTypes.FailedToReadParameters)]
        [InlineData("Mdf.xml", "M3678", "../Codecs/DS3678.scnplg", @"(<id>834</id>\s*<datatype>A</datatype>\s*<value>)0x00 ", "${1}0x4d 0x01 0x00 ", DSLScannerJobErrorTypes.ScannersIncomaptibleDowngrade)]
        public void ConfigurationThatDoesNotFitTheScannersIsRefused(string scanners, string serials, string plugin, string pattern, string replacement, DSLScannerJobErrorTypes error)
        {
            Refresh(scanners, true);
            string path = Configuration(plugin, "unfit.scncfg");
            string content = File.ReadAllText(path);
            // The pattern is a regular expression. The empty pattern of the first row inserts
            // nothing and leaves the file as saved, and the last row keeps its matched prefix
            // through ${1}. Re-signing makes the content, not the file check, cause each refusal.
            File.WriteAllText(path, Regex.Replace(content.Substring(0, content.LastIndexOf("\r\n<!--")), pattern, replacement));
            Validator.AddSelfHash(path);

            Assert.Equal(error, DSL.CheckScannerListAndCreateJobForConfigLoad(Online(serials.Split(' ')), path).ErrorType);
        }

        [Fact]
        public void NoJobForABusyScannerAMissingFileOrNoScanner()
        {
            Refresh("Alike.xml", true);
            string configuration = Configuration("../Scanners/DS2208.scnplg", "busy.scncfg");

            Assert.False(DSL.CheckScannerListAndCreateJobForConfigLoad(Online("A2208"), configuration).IsError);
            // The first job leaves A2208 busy, so a job that includes it is refused with
            // ScannersBusy even though B2208 is free.
            Assert.Equal(DSLScannerJobErrorTypes.ScannersBusy, DSL.CheckScannerListAndCreateJobForConfigLoad(Online("B2208", "A2208"), configuration).ErrorType);
            Assert.Equal(DSLScannerJobErrorTypes.ConfigFileNotFound, DSL.CheckScannerListAndCreateJobForConfigLoad(Online("B2208"), configuration + ".gone").ErrorType);
            Assert.Equal(DSLScannerJobErrorTypes.ScannersCannotBeConfigured, DSL.CheckScannerListAndCreateJobForFWDownload(Online()).ErrorType);
        }

        [Fact]
        public void FirmwareJobTakesAGroupOfOnePlugInAndItsDownloadsCanBeCancelled()
        {
            Refresh("Alike.xml", true);

            DSLScannerJob job = DSL.CheckScannerListAndCreateJobForFWDownload(Online("A2208", "B2208"));
            ScannerEx cancelled = Online("A2208")[0], idle = Online("C4308")[0];
            // A2208 is in the job and gets the cancel flag and the cancelling status. C4308 is in
            // no job and stays unflagged.
            DSL.CancelFirmwareUpdate(cancelled);
            DSL.CancelFirmwareUpdate(idle);

            Assert.False(job.IsError);
            // The job's RSMScannerObject is B2208, even though A2208 was listed first.
            Assert.Equal("B2208", job.RSMScannerObject.SerialNumber);
            Assert.Equal(2, job.TargetScannerList.Count);
            Assert.True(cancelled.IsCancelFWClicked);
            Assert.Equal(GlobalEnumerations.ScannerActivities.DOWNLOADFIRMWARECANCELLING, cancelled.ScannerStatus);
            Assert.False(idle.IsCancelFWClicked);
            Assert.Equal(DSLScannerJobErrorTypes.DifferentPluginsRequired, DSL.CheckScannerListAndCreateJobForFWDownload(Online("C4308", "E8178")).ErrorType);
        }

        [Fact]
        public void ConfigurationIsReadFromTheScannerOrFromTheScannerACradleHolds()
        {
            Refresh("Alike.xml", true);

            DSLScannerJob plain = DSL.GetConfiguration(Online("A2208")[0].Scanner);
            // Asking through the cradle returns the held E8178 with D8178 as its secondary, and
            // asking E8178 directly gives the same secondary.
            DSLScannerJob cradle = DSL.GetConfiguration(Online("D8178")[0].Scanner);
            DSLScannerJob cordless = DSL.GetConfiguration(Online("E8178")[0].Scanner);

            Assert.False(plain.IsError);
            Assert.Equal("Line7", plain.RSMScannerObject.ConfigName.Trim());
            Assert.Equal("5", Manager.GetScanner(plain.RSMScannerObject).RawParameterDictionary["669"].CurrentValue.Value);
            Assert.False(cradle.IsError);
            Assert.Equal(new[] { "E8178", "D8178" }, new[] { cradle.RSMScannerObject.SerialNumber, cradle.RSMScannerObject.SecondaryScanner.SerialNumber });
            Assert.False(cordless.IsError);
            Assert.Equal("D8178", cordless.RSMScannerObject.SecondaryScanner.SerialNumber);
        }

        [Fact]
        public void InventoryHasTheConnectedScannersAndTheRemovedOnesOffline()
        {
            Refresh("Pair.xml", true);
            // After the second simulated scanner is removed, a refresh without a file and without
            // the clean flag shows it as disconnected in the offline data.
            ScannerSimulation.Scanners.RemoveAt(1);
            Refresh(null, false);
            // ErrorCount is set directly, and GetActivityData reports it back as the string "2".
            DSL.ErrorCount = 2;

            ReportConfigData online = DSL.GetOnlineInventoryData(), offline = DSL.GetOfflineInventoryData(), all = DSL.GetAllInventoryData(), activity = DSL.GetActivityData();

            Assert.Equal(new[] { "P2208" }, Serials(online, NGApplicationManager.Properties.NGApplicationManagerRes.Connected));
            Assert.Equal(1, online.ScannerTotal);
            Assert.Contains("Q2208", Serials(offline, "Disconnected"));
            Assert.DoesNotContain("P2208", Serials(offline, "Disconnected"));
            Assert.Equal(online.ScannerTotal + offline.ScannerTotal, all.ScannerTotal);
            // The provider is null, so the dd/MMM/yyyy HH:mm pattern is parsed under the current
            // culture. The time must fall within the last two minutes.
            Assert.InRange(DateTime.ParseExact(((RSMScanner)online.ReportScanItem[0]).TimeStamp, "dd/MMM/yyyy HH:mm", null), DateTime.Now.AddMinutes(-2), DateTime.Now);
            Assert.Equal("2", activity.Errors);
            Assert.InRange(activity.SessionEndDate, activity.SessionStartDate, DateTime.Now);
        }

        [Fact]
        public void ScannerOfTheSwapJobThatComesBackRejoinsIt()
        {
            Refresh("Pair.xml", true);
            DSLScannerJob job = DSL.CheckScannerListAndCreateJobForConfigLoad(Online("P2208", "Q2208"), Configuration("../Scanners/DS2208.scnplg", "swap.scncfg"));
            ScannerSimulation.Scanners.RemoveAt(1);
            Refresh(null, false);
            // After one refresh without Q2208, reloading Pair.xml brings it back. The job still
            // has two targets and contains it, it is busy under the job's ID, and it is gone from
            // the offline tree.
            Refresh("Pair.xml", false);

            ScannerEx back = Online("Q2208")[0];
            Assert.Contains(back, job.TargetScannerList);
            Assert.Equal(2, job.TargetScannerList.Count);
            Assert.True(DSL.IsBusy(back.ID));
            Assert.Equal(job.ID, back.DSLJobID);
            Assert.DoesNotContain(DSL.OfflineScannerTree, o => ((ScannerEx)o.Item).SerialNumber == "Q2208");
        }
    }
}
