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

namespace NGApplicationManager.Tests
{
    /// <summary>
    /// Web updates (jobs 63-69) against the catalogue in Data/Web, which the web-service stand-in serves.
    /// </summary>
    public class WebUpdateTests
    {
        private const string ManifestFile = "com.example.hhtcompanion_manifest.plist";

        private static readonly string Catalogue = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Web");

        private static ApplicationManager Connect(string catalogue, string password)
        {
            ApplicationManager manager = TestEnvironment.Manager;
            manager.Resources.SetSettingNode("preference/web-service/url", new Uri(catalogue).AbsoluteUri);
            manager.Resources.SetSettingNode("preference/web-service/username", "123scan");
            manager.Resources.SetSettingNode("preference/web-service/password", password);
            return manager;
        }

        private static ApplicationManager Connected()
        {
            ApplicationManager manager = Connect(Catalogue, "123scan");
            Assert.True(manager.InitAppUpdateService());
            return manager;
        }

        private static List<ApplicationUpdate> CheckApplicationUpdates(ApplicationManager manager)
        {
            using (Events events = new Events())
            {
                manager.CheckForApplicationUpdatesAsync();
                return events.Until<CheckForUpdatesCompleteEventArgs>().Single().ApplicationUpdates;
            }
        }

        private static List<ApplicationUpdate> DownloadedApplicationUpdates(ApplicationManager manager)
        {
            List<ApplicationUpdate> updates = CheckApplicationUpdates(manager);
            using (Events events = new Events())
            {
                manager.DownloadAppUpdatesAsync(updates);
                events.Until<WebDownloadStatusEventArgs>(e => e.State != GlobalEnumerations.WebDownloadStates.DownloadStarted);
            }
            return updates;
        }

        private static string Target(string name)
        {
            return Path.Combine(Paths.App, name);
        }

        [Theory]
        [InlineData("", "123scan", true)]
        [InlineData("Missing", "123scan", false)]
        [InlineData("", "wrong", false)]
        public void InitAppUpdateServiceReportsTheServiceAvailability(string folder, string password, bool available)
        {
            Assert.Equal(available, Connect(Path.Combine(Catalogue, folder), password).InitAppUpdateService());
        }

        [Fact]
        public void CheckForApplicationUpdatesListsTheFilesThatDiffer()
        {
            ApplicationManager manager = Connected();
            File.Copy(Path.Combine(Catalogue, "Files", "Readme.txt"), Target("Readme.txt"), true);
            try
            {
                Assert.Equal(new[] { Target("Notes.txt") }, CheckApplicationUpdates(manager).Select(u => u.AbsoluteTargetPath));
            }
            finally
            {
                File.Delete(Target("Readme.txt"));
            }
        }

        [Theory]
        [InlineData("application", Codes.CheckForUpdatesError)]
        [InlineData("family", Codes.InternetError)]
        public void AnUnreachableServiceGivesOnlyAnErrorEvent(string check, Codes code)
        {
            ApplicationManager manager = Connect(Path.Combine(TestEnvironment.Root, "Offline"), "123scan");
            Assert.False(manager.InitAppUpdateService());
            using (Events events = new Events())
            {
                if (check == "family")
                {
                    manager.CheckPlugInsUpdatesForScnFamilyAsync("DS9808");
                }
                else
                {
                    manager.CheckForApplicationUpdatesAsync();
                }
                Assert.Equal(code, Assert.Single(events.Until<CheckForUpdatesCompleteEventArgs>()).ReturnCode);
            }
        }

        [Fact]
        public void CancelDuringAQueryGivesOnlyACancelledEvent()
        {
            ApplicationManager manager = Connected();
            WebServiceManager service = WebServiceManager.GetWebServiceManager();
            ManualResetEvent finished = new ManualResetEvent(false);
            WebServiceManager.DownLoadListEventHandler finish = (sender, a) => finished.Set();
            WebServiceManager.DownLoadListEventHandler cancel = (sender, a) =>
            {
                // the manifest is being fetched: the query waits for the service
                manager.CancelUpdateProcess();
                service.DownLoadListEvent += finish;
            };
            service.DownLoadListEvent += cancel;
            try
            {
                using (Events events = new Events())
                {
                    manager.CheckForApplicationUpdatesAsync();
                    Assert.Equal(Codes.CheckForUpdatesCancelled, Assert.Single(events.Until<CheckForUpdatesCompleteEventArgs>()).ReturnCode);
                }
                Assert.True(finished.WaitOne(10000));
            }
            finally
            {
                service.DownLoadListEvent -= cancel;
                service.DownLoadListEvent -= finish;
            }
        }

        [Fact]
        public void DownloadAppUpdatesFetchesEachFileBesideItsTarget()
        {
            ApplicationManager manager = Connected();
            List<ApplicationUpdate> updates = CheckApplicationUpdates(manager);
            using (Events events = new Events())
            {
                manager.DownloadAppUpdatesAsync(updates);
                Assert.Equal("DownloadStarted DownloadComplete", string.Join(" ", events.Until<WebDownloadStatusEventArgs>(e => e.State != GlobalEnumerations.WebDownloadStates.DownloadStarted).Select(e => e.State)));
            }
            foreach (string name in new[] { "Readme.txt", "Notes.txt" })
            {
                Assert.Equal(File.ReadAllText(Path.Combine(Catalogue, "Files", name)), File.ReadAllText(Target(name) + ".123Update"));
            }
            manager.CancelUpdateProcess();
        }

        [Theory]
        [InlineData("Readme.txt", GlobalEnumerations.InstallStates.Success)]
        [InlineData("Notes.txt", GlobalEnumerations.InstallStates.Error)]
        public void InstallAppUpdatesChecksEachFileAndMarksARestart(string name, GlobalEnumerations.InstallStates state)
        {
            ApplicationManager manager = Connected();
            List<ApplicationUpdate> install = DownloadedApplicationUpdates(manager).Where(u => u.AbsoluteTargetPath == Target(name)).ToList();
            using (Events events = new Events())
            {
                manager.InstallAppUpdatesAsync(install);
                InstallUpdateEventArgs done = events.Until<InstallUpdateEventArgs>(e => e.State != GlobalEnumerations.InstallStates.InProgress).Last();
                Assert.Equal(state, done.State);
                Assert.Equal(state == GlobalEnumerations.InstallStates.Success, done.UpdateComplete);
            }
            Assert.Equal(state == GlobalEnumerations.InstallStates.Success, File.Exists(Target(name) + ".123Update"));
            manager.RestartForAppComponentUpgrade();
            Assert.True(manager.RestartOnApplicationExit);
            manager.RestartOnApplicationExit = false;
            manager.CancelUpdateProcess();
        }

        [Fact]
        public void CancelUpdateProcessDeletesOnlyTheDownloadedCopiesAndTheManifest()
        {
            ApplicationManager manager = Connected();
            File.WriteAllText(Target("Readme.txt"), "Version 8");
            List<ApplicationUpdate> updates = CheckApplicationUpdates(manager);
            using (Events events = new Events())
            {
                events.OnRaised = e =>
                {
                    if (e is WebDownloadProgressEventArgs)
                    {
                        manager.CancelUpdateProcess();
                    }
                };
                manager.DownloadAppUpdatesAsync(updates);
                Assert.Equal(GlobalEnumerations.WebDownloadStates.DownloadCancelled,
                    events.Until<WebDownloadStatusEventArgs>(e => e.State != GlobalEnumerations.WebDownloadStates.DownloadStarted).Last().State);
            }
            Assert.False(File.Exists(Target("Readme.txt") + ".123Update"));
            Assert.False(File.Exists(ManifestFile));
            Assert.Equal("Version 8", File.ReadAllText(Target("Readme.txt")));
            File.Delete(Target("Readme.txt"));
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
            private readonly BlockingCollection<EventArgs> _raised = new BlockingCollection<EventArgs>();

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
