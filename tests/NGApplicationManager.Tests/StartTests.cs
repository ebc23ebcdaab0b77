/*
 * Checks the start and the end of the library. The first test takes the manager TestEnvironment
 * started and confirms it is the singleton, raised no ForceExitEvent, set its accessors and read
 * RSM driver version 2.0.0.1. The second has CleanUp switch off auto-switching and reboot
 * scanners, run through LibraryRun in a separate application domain so the shared manager stays
 * usable.
 */
using System;
using System.Linq;
using NGScannerCommunication;
using Xunit;

namespace NGApplicationManager.Tests
{
    public class StartTests
    {
        [Fact]
        public void InitSetsEveryAccessorAndRaisesNoForceExit()
        {
            ApplicationManager manager = TestEnvironment.Manager;
            bool forcedExit = false;
            manager.ForceExitEvent += (sender, e) => forcedExit = true;

            Assert.Same(manager, ApplicationManager.GetManager());
            Assert.False(forcedExit);
            Assert.NotNull(manager.Resources);
            Assert.NotNull(manager.RSMControl);
            Assert.NotNull(manager.SPCIControl);
            Assert.NotNull(manager.DSL);
            Assert.NotNull(manager.FlexiScriptManagerInstance);
            Assert.NotNull(manager.ScanTone);
            Assert.NotNull(manager.StatManager);
            Assert.Equal(new Version("2.0.0.1"), manager.RSMDriverVersion);
        }
    
        [Fact]
        public void CleanUpStopsAutoSwitchingAndRebootsScanners()
        {
            // CleanUp ends the library: it runs on a library of its own, in an application domain of its own
            AppDomain domain = AppDomain.CreateDomain("CleanUp", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // LibraryRun derives from MarshalByRefObject, so this builds it inside the new
                // domain and returns a proxy; its method runs there and only the result string
                // comes back.
                LibraryRun run = (LibraryRun)domain.CreateInstanceAndUnwrap(typeof(LibraryRun).Assembly.FullName, typeof(LibraryRun).FullName);

                // Expected: auto-switching True before and False after, and reboot counts
                // 1,1,1,1,0 for the scanners of Connected.xml in their order.
                Assert.Equal("True>False 1,1,1,1,0", run.StartAndCleanUp(ScannerTests.DataFile("Connected.xml")));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        public class LibraryRun : MarshalByRefObject
        {
            /// <summary>Starts the library with the scanners of the file and cleans up: auto-switching before>after, each scanner's reboots.</summary>
            public string StartAndCleanUp(string scannerFile)
            {
                ScannerSimulation.Load(scannerFile);
                // The simulation is loaded first, so the library TestEnvironment starts in this
                // domain sees those scanners.
                ApplicationManager manager = TestEnvironment.Manager;
                bool autoSwitching = ScannerSimulation.AutoSwitching;
                manager.CleanUp();
                return autoSwitching + ">" + ScannerSimulation.AutoSwitching + " " + string.Join(",", ScannerSimulation.Scanners.Select(s => s.Reboots));
            }
        }
    }
}
