/*
 * Tests the web-update cycle of the shared ApplicationManager against file-system catalogues: each
 * test points the manager's web-service settings at a folder, then runs a check, download or
 * install and waits for the events that NGEvents raises. The nested Events class queues those
 * events, and the Check, Download and Install helpers block until the event that ends an operation
 * arrives. The manager and its settings are shared by all tests and run one at a time, so every
 * test that uses the service calls Connect or Connected first. Tests that leave copies, files or
 * the restart flag behind undo them before returning.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using NGSolutionGlobals;
using NGWebServiceManager;
using Xunit;
using Codes = NGSolutionGlobals.GlobalEnumerations.CheckForUpdatesReturnCodes;
using DownloadStates = NGSolutionGlobals.GlobalEnumerations.WebDownloadStates;
using InstallStates = NGSolutionGlobals.GlobalEnumerations.InstallStates;

namespace NGApplicationManager.Tests
{
    /// <summary>
    /// Web updates against the catalogue in Data/Web, which the web-service stand-in serves:
    /// DS9908-WEB-R0002 updates DS9908-WEB-R0001 (installed by the tests that need it), DS3678 and LI4278 are new
    /// (DS9908-WEB-R0002 and DS3678 of plug-in schema 1.1);
    /// the application update brings Readme.txt and Notes.txt, the latter with a wrong checksum.
    /// Data/Web/Older offers only DS9908-WEB-R0000.
    /// </summary>
    public class WebUpdateTests
    {
        /// <summary>
        /// A relative name, so File.Exists checks the process's working directory; the cancel test
        /// expects no such file there afterwards.
        /// </summary>
        private const string ManifestFile = "com.example.hhtcompanion_manifest.plist";

        private static readonly string Catalogue = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Web");

        /// <summary>
        /// Only writes the three web-service settings on the shared manager; it does not start the
        /// service, so callers decide whether InitAppUpdateService must succeed.
        /// </summary>
        private static ApplicationManager Connect(string catalogue, string password)
        {
            ApplicationManager manager = TestEnvironment.Manager;
            manager.Resources.SetSettingNode("preference/web-service/url", new Uri(catalogue).AbsoluteUri);
            manager.Resources.SetSettingNode("preference/web-service/username", "123scan");
            manager.Resources.SetSettingNode("preference/web-service/password", password);
            return manager;
        }

        /// <summary>
        /// Fails the test at once if the main catalogue cannot be reached, before any check waits
        /// for events.
        /// </summary>
        private static ApplicationManager Connected()
        {
            ApplicationManager manager = Connect(Catalogue, "123scan");
            Assert.True(manager.InitAppUpdateService());
            return manager;
        }

        /// <summary>
        /// Paths.App was set by TestEnvironment to the App folder under its temporary root.
        /// </summary>
        private static string Target(string name)
        {
            return Path.Combine(Paths.App, name);
        }

        /// <summary>
        /// Runs a check and returns its only event.
        /// </summary>
        private static CheckForUpdatesCompleteEventArgs Check(Action check)
        {
            // Subscribing before the action runs means an event raised at once is still queued.
            using (Events events = new Events())
            {
                check();
                // Assert.Single also fails if a second completion event arrives within Until's 200
                // ms grace period.
                return Assert.Single(events.Until<CheckForUpdatesCompleteEventArgs>());
            }
        }

        /// <summary>
        /// Runs a download and returns its states, the last ending it.
        /// </summary>
        private static string Download(Action download, Action<EventArgs> onRaised = null)
        {
            using (Events events = new Events())
            {
                // The callback runs on the thread raising the event, before the event is queued,
                // so a test can react in the middle of a download.
                events.OnRaised = onRaised ?? events.OnRaised;
                download();
                // Waits for the first status that is not DownloadStarted, but returns every status
                // seen, e.g. "DownloadStarted DownloadComplete".
                return string.Join(" ", events.Until<WebDownloadStatusEventArgs>(e => e.State != DownloadStates.DownloadStarted).Select(e => e.State));
            }
        }

        /// <summary>
        /// Runs an installation and returns its event that ends it.
        /// </summary>
        private static InstallUpdateEventArgs Install(Action install)
        {
            using (Events events = new Events())
            {
                install();
                // Last picks the ending event, or a later install event if one arrives within the
                // 200 ms grace period.
                return events.Until<InstallUpdateEventArgs>(e => e.State != InstallStates.InProgress).Last();
            }
        }

        [Theory]
        [InlineData("", "123scan", true)]
        [InlineData("Missing", "123scan", false)]
        [InlineData("", "wrong", false)]
        public void InitAppUpdateServiceReportsTheServiceAvailability(string folder, string password, bool available)
        {
            // With a folder of "Missing" or the password "wrong", the expected result is false.
            Assert.Equal(available, Connect(Path.Combine(Catalogue, folder), password).InitAppUpdateService());
        }

        [Fact]
        public void CheckForAllUpdatesFindsTheChangedFilesANewerAndAnUnknownPlugin()
        {
            ApplicationManager manager = Connected();
            // Installs the older plug-in so the catalogue's DS9908-WEB-R0002 counts as an update
            // rather than as a new plug-in.
            TestEnvironment.ImportPlugin("../Web/DS9908-R0001.scnplg");
            // A copy identical to the catalogue's Readme.txt is not reported, which leaves
            // Notes.txt as the single application update.
            File.Copy(Path.Combine(Catalogue, "Files", "Readme.txt"), Target("Readme.txt"), true);
            try
            {
                CheckForUpdatesCompleteEventArgs done = Check(() => manager.CheckForAllUpdates());
                // This combined check reports Successful, while the per-scanner checks below
                // report Success.
                Assert.Equal(Codes.Successful, done.ReturnCode);
                Assert.Equal(Target("Notes.txt"), Assert.Single(done.ApplicationUpdates).AbsoluteTargetPath);
                Assert.Equal("DS9908-WEB-R0002", Assert.Single(done.PluginUpdates).FullNameEx);
                Assert.Contains(done.NewPlugins, p => p.FullNameEx == "DS3678-WEB-R0001");
            }
            finally
            {
                // Removed even if an assertion fails, so later tests find no Readme.txt in the App
                // folder.
                File.Delete(Target("Readme.txt"));
            }
        }

        /// <summary>
        /// Covers the scanner being named by family, by model, by model and firmware, and by the
        /// model "*" with a firmware.
        /// </summary>
        [Theory]
        [InlineData("DS9908", null, null)]
        [InlineData(null, "DS9908-SR00004NZWW", null)]
        [InlineData(null, "DS9908-SR00004NZWW", "PABCDS00-002-R00")]
        [InlineData(null, "*", "PABCDS00-002-R00")]
        public void CheckPlugInsUpdatesForAScannerFindsItsNewerPlugin(string family, string model, string firmware)
        {
            ApplicationManager manager = Connected();
            TestEnvironment.ImportPlugin("../Web/DS9908-R0001.scnplg");
            CheckForUpdatesCompleteEventArgs done = Check(() =>
            {
                if (family != null)
                {
                    manager.CheckPlugInsUpdatesForScnFamilyAsync(family);
                }
                else if (firmware == null)
                {
                    manager.CheckPlugInsUpdatesForScnModelAsync(model);
                }
                else
                {
                    manager.CheckPlugInsUpdatesForScnFirmwareAsync(model, firmware);
                }
            });
            Assert.Equal(Codes.Success, done.ReturnCode);
            Assert.Equal("DS9908-WEB-R0002", Assert.Single(done.PluginUpdates).FullNameEx);
            // The new DS3678 and LI4278 plug-ins are expected not to appear when the query is for
            // a DS9908 scanner.
            Assert.Empty(done.NewPlugins);
        }

        [Fact]
        public void APluginOlderThanTheInstalledOneIsNoUpdate()
        {
            // The Older catalogue offers only R0000, which is below the installed R0001, so it is
            // neither an update nor new.
            ApplicationManager manager = Connect(Path.Combine(Catalogue, "Older"), "123scan");
            Assert.True(manager.InitAppUpdateService());
            TestEnvironment.ImportPlugin("../Web/DS9908-R0001.scnplg");
            CheckForUpdatesCompleteEventArgs done = Check(() => manager.CheckPlugInsUpdatesForScnFamilyAsync("DS9908"));
            Assert.Empty(done.PluginUpdates);
            Assert.Empty(done.NewPlugins);
        }

        [Theory]
        [InlineData(false, Codes.CheckForUpdatesError)]
        [InlineData(true, Codes.InternetError)]
        public void AnUnreachableServiceGivesOnlyAnErrorEvent(bool byFamily, Codes code)
        {
            // The Offline folder under the test root is never created, so InitAppUpdateService
            // returns false.
            ApplicationManager manager = Connect(Path.Combine(TestEnvironment.Root, "Offline"), "123scan");
            Assert.False(manager.InitAppUpdateService());
            // The per-family check is expected to report InternetError and the general plug-in
            // check CheckForUpdatesError, each as its only event.
            Assert.Equal(code, Check(() =>
            {
                if (byFamily)
                {
                    manager.CheckPlugInsUpdatesForScnFamilyAsync("DS9908");
                }
                else
                {
                    manager.CheckForNewAndUpdatedPlugInsAsync();
                }
            }).ReturnCode);
        }

        [Fact]
        public void CancelDuringAQueryGivesOnlyACancelledEvent()
        {
            ApplicationManager manager = Connected();
            WebServiceManager service = WebServiceManager.GetWebServiceManager();
            ManualResetEvent finished = new ManualResetEvent(false);
            // Added from inside the cancel handler, so it can only be signalled by a later
            // DownLoadListEvent.
            WebServiceManager.DownLoadListEventHandler finish = (sender, a) => finished.Set();
            WebServiceManager.DownLoadListEventHandler cancel = (sender, a) =>
            {
                // the query waits while the service sends the manifest
                manager.CancelUpdateProcess();
                service.DownLoadListEvent += finish;
            };
            service.DownLoadListEvent += cancel;
            try
            {
                // The test then waits up to 10 seconds for that later DownLoadListEvent after the
                // cancelled check has reported.
                Assert.Equal(Codes.CheckForUpdatesCancelled, Check(manager.CheckForApplicationUpdatesAsync).ReturnCode);
                Assert.True(finished.WaitOne(10000));
            }
            finally
            {
                // The service instance is shared, so both handlers are removed; removing one that
                // was never added does nothing.
                service.DownLoadListEvent -= cancel;
                service.DownLoadListEvent -= finish;
            }
        }

        [Fact]
        public void DownloadPutsPlugInsInTempAndApplicationFilesBesideTheirTargets()
        {
            ApplicationManager manager = Connected();
            // Both checks run before the downloads so the download calls get the lists that the
            // checks returned.
            List<ScannerPlugInVersion> plugins = Check(() => manager.CheckPlugInsUpdatesForScnFamilyAsync("DS3678")).NewPlugins;
            List<ApplicationUpdate> files = Check(manager.CheckForApplicationUpdatesAsync).ApplicationUpdates;

            Assert.Equal("DownloadStarted DownloadComplete", Download(() => manager.DownloadPlugInsAsync(plugins)));
            Assert.Equal("DownloadStarted DownloadComplete", Download(() => manager.DownloadAppUpdatesAsync(files)));

            // Plug-ins land in Paths.Temp under their file name, while application files are
            // written as target path plus ".123Update".
            Assert.True(File.Exists(Path.Combine(Paths.Temp, "DS3678-R0001.scnplg")));
            foreach (string name in new[] { "Readme.txt", "Notes.txt" })
            {
                Assert.Equal(File.ReadAllText(Path.Combine(Catalogue, "Files", name)), File.ReadAllText(Target(name) + ".123Update"));
            }
            // The temp plug-in is deleted, and CancelUpdateProcess removes the .123Update copies,
            // so later tests start without them.
            File.Delete(Path.Combine(Paths.Temp, "DS3678-R0001.scnplg"));
            manager.CancelUpdateProcess();
        }

        [Fact]
        public void InstallPlugInsImportsTheDownloadedPlugin()
        {
            ApplicationManager manager = Connected();
            List<ScannerPlugInVersion> plugins = Check(() => manager.CheckPlugInsUpdatesForScnFamilyAsync("LI4278")).NewPlugins;
            Download(() => manager.DownloadPlugInsAsync(plugins));

            // A successful install is expected to make the plug-in listed as available and to
            // delete its downloaded copy from Paths.Temp.
            Assert.Equal(InstallStates.Success, Install(() => manager.InstallPlugInsAsync(plugins)).State);
            Assert.True(manager.GetScannerPluginVersion("LI4278-WEB-R0001").IsAvailable);
            Assert.False(File.Exists(Path.Combine(Paths.Temp, "LI4278-R0001.scnplg")));
        }

        [Theory]
        [InlineData("Readme.txt", InstallStates.Success)]
        [InlineData("Notes.txt", InstallStates.Error)]
        public void InstallAppUpdatesChecksEachFileAndMarksARestart(string name, InstallStates state)
        {
            ApplicationManager manager = Connected();
            List<ApplicationUpdate> files = Check(manager.CheckForApplicationUpdatesAsync).ApplicationUpdates;
            Download(() => manager.DownloadAppUpdatesAsync(files));

            // Only the one named file is installed, so the outcome belongs to that file alone.
            InstallUpdateEventArgs done = Install(() => manager.InstallAppUpdatesAsync(files.Where(u => u.AbsoluteTargetPath == Target(name)).ToList()));
            Assert.Equal(state, done.State);
            // Notes.txt has a wrong checksum in the catalogue, so its install is expected to end
            // in Error, with UpdateComplete false and its downloaded copy gone.
            Assert.Equal(state == InstallStates.Success, done.UpdateComplete);
            Assert.Equal(state == InstallStates.Success, File.Exists(Target(name) + ".123Update"));

            // The restart flag is set whatever the file's outcome, then cleared so the test
            // process does not restart on exit.
            manager.RestartForAppComponentUpgrade();
            Assert.True(manager.RestartOnApplicationExit);
            manager.RestartOnApplicationExit = false;
            // Removes the .123Update copy left behind by the successful case.
            manager.CancelUpdateProcess();
        }

        [Fact]
        public void CancelUpdateProcessDeletesOnlyTheDownloadedCopiesAndTheManifest()
        {
            ApplicationManager manager = Connected();
            // Content that differs from the catalogue's Readme.txt, so Readme.txt is listed and
            // downloaded.
            File.WriteAllText(Target("Readme.txt"), "Version 8");
            List<ApplicationUpdate> files = Check(manager.CheckForApplicationUpdatesAsync).ApplicationUpdates;

            // cancelled when the first file has arrived
            Assert.Equal("DownloadStarted DownloadCancelled", Download(() => manager.DownloadAppUpdatesAsync(files), e =>
            {
                if (e is WebDownloadProgressEventArgs)
                {
                    // The first progress event cancels the download, so the status list ends with
                    // DownloadCancelled.
                    manager.CancelUpdateProcess();
                }
            }));
            Assert.False(File.Exists(Target("Readme.txt") + ".123Update"));
            Assert.False(File.Exists(ManifestFile));
            // Cancelling removes only the downloaded copy and the manifest; the file at the target
            // keeps its content.
            Assert.Equal("Version 8", File.ReadAllText(Target("Readme.txt")));
            File.Delete(Target("Readme.txt"));
        }

        [Fact]
        public void AHistoryBlockIsPrependedAndShownFromTemp()
        {
            ApplicationManager manager = TestEnvironment.Manager;
            string history = manager.GetUpdateHistoryFilePath();
            // The history file may not exist yet, in which case the earlier text counts as empty.
            string before = File.Exists(history) ? File.ReadAllText(history) : "";
            WebUpdates updates = new WebUpdates();
            updates.NewPlugins.Add(new ScannerPlugInVersion { Family = "DS9999", Name = "WEB", Revision = "R0007", Firmware = "PAAAAS00-001-R01", Build = 4 });

            manager.UpdateCheckForUpdateHistory(updates);

            string after = File.ReadAllText(history);
            // The old text must be the unchanged tail, so the new block is added in front of it.
            Assert.EndsWith(before, after);
            Assert.Contains("DS9999-WEB-R0007", after.Substring(0, after.Length - before.Length));
            Assert.Contains("Firmware PAAAAS00-001-R01 [Build 4]", after);
            // Showing the report is expected to write the whole history into
            // CheckForUpdateHistoryReport.txt in Paths.Temp.
            Assert.True(manager.ShowCheckForUpdatesActivityReport(ref updates));
            Assert.Equal(after, File.ReadAllText(Path.Combine(Paths.Temp, "CheckForUpdateHistoryReport.txt")));
        }

        [Theory]
        [InlineData(1L, true)]
        [InlineData(1L << 50, false)]
        public void IsDiskSpaceAvailableForUpdatesWeighsTheSizes(long size, bool available)
        {
            WebUpdates updates = new WebUpdates();
            updates.NewPlugins.Add(new ScannerPlugInVersion { Size = size });
            Assert.Equal(available, TestEnvironment.Manager.IsDiskSpaceAvailableForUpdates(updates));
        }

        /// <summary>
        /// Records the web-update events of NGEvents until the one a test waits for.
        /// </summary>
        private sealed class Events : IDisposable
        {
            /// <summary>
            /// Handlers may run on other threads; the blocking queue hands their events to the
            /// waiting test thread in arrival order.
            /// </summary>
            private readonly BlockingCollection<EventArgs> _raised = new BlockingCollection<EventArgs>();

            /// <summary>
            /// Public so Download can replace it; the default does nothing.
            /// </summary>
            public Action<EventArgs> OnRaised = e => { };

            public Events()
            {
                NGEvents events = NGEvents.GetManager();
                events.CheckForUpdateComplete += Raised;
                events.WebDownload += Raised;
                events.WebDownloadProgress += Raised;
                events.InstallUpdate += Raised;
                events.InstallUpdatesProgress += Raised;
            }

            private void Raised(object sender, EventArgs e)
            {
                // The callback sees each event before the test thread can take it.
                OnRaised(e);
                _raised.Add(e);
            }

            /// <summary>
            /// The events of type T up to the first one that ends the wait, and any that follow it shortly.
            /// </summary>
            public List<T> Until<T>(Func<T, bool> last = null) where T : EventArgs
            {
                List<EventArgs> seen = new List<EventArgs>();
                EventArgs raised;
                while (_raised.TryTake(out raised, 10000))
                {
                    seen.Add(raised);
                    if (raised is T && (last == null || last((T)raised)))
                    {
                        // Gives events that follow the ending one, such as a duplicate completion,
                        // time to arrive so the callers' assertions can see them.
                        Thread.Sleep(200);
                        while (_raised.TryTake(out raised))
                        {
                            seen.Add(raised);
                        }
                        return seen.OfType<T>().ToList();
                    }
                }
                throw new TimeoutException("no " + typeof(T).Name);
            }

            /// <summary>
            /// Removes the same five handlers so events from later tests do not reach this queue.
            /// </summary>
            public void Dispose()
            {
                NGEvents events = NGEvents.GetManager();
                events.CheckForUpdateComplete -= Raised;
                events.WebDownload -= Raised;
                events.WebDownloadProgress -= Raised;
                events.InstallUpdate -= Raised;
                events.InstallUpdatesProgress -= Raised;
            }
        }
    }
}
