using System;
using System.IO;
using Microsoft.Win32;
using NGPluginManager;
using NGSolutionGlobals;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NGApplicationManager.Tests
{
    /// <summary>
    /// Points the library at folders of its own and starts it once, as the program does.
    /// </summary>
    public static class TestEnvironment
    {
        /// <summary>
        /// Static, so every application domain that loads this class starts its own library.
        /// </summary>
        private static ApplicationManager _manager;

        /// <summary>
        /// A new folder per domain keeps runs from sharing files; "N" writes the Guid without
        /// hyphens.
        /// </summary>
        public static string Root { get; } = Path.Combine(Path.GetTempPath(), "ngam-tests-" + Guid.NewGuid().ToString("N"));

        public static ApplicationManager Manager
        {
            get
            {
                // Lazy and unlocked; this holds only because the assembly turns off parallel test
                // runs.
                if (_manager == null)
                {
                    string resources = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
                    // The paths must be set before GetManager and Init, which use them.
                    Paths.App = Path.Combine(Root, "App");
                    Paths.ApplicationData = Path.Combine(Root, "AppData");
                    Paths.Temp = Path.Combine(Root, "Temp");
                    Paths.SystemTemp = Path.Combine(Root, "SystemTemp");
                    Paths.ResourceFilePath = resources;
                    foreach (string folder in new[] { Paths.App, Paths.ApplicationData, Paths.Temp, Paths.SystemTemp })
                    {
                        Directory.CreateDirectory(folder);
                    }
                    // the installer puts the codec specifications into the application data folder
                    foreach (string file in Directory.GetFiles(Path.Combine(resources, "Specifications"), "*", SearchOption.AllDirectories))
                    {
                        // Strips the resources folder and its separator. For example,
                        // Resources\Specifications\A\x.xml becomes AppData\Specifications\A\x.xml.
                        string target = Path.Combine(Paths.ApplicationData, file.Substring(resources.Length + 1));
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        // Copy never overwrites; Root is new, so no target exists yet.
                        File.Copy(file, target);
                    }
                    // the driver's installer writes its version where AppConfigInternal.xml looks for it
                    Registry.SetValue(@"HKEY_CURRENT_USER\Software\CoreScanner", "Version", "3.5.0.0");
                    _manager = ApplicationManager.GetManager();
                    _manager.Init();
                }
                return _manager;
            }
        }

        /// <summary>
        /// Installs a plug-in of Data/Plugins (DS4308-1 and DS4308-2: two revisions with other firmware, LS2208, MP6000,
        /// DS1001, DS8178 cordless with its cradle) through the library's own PluginManager.ImportPlugin and returns it as
        /// the library lists it; installing it again changes nothing. A plug-in (.scnplg) is one XML file: the metadata as
        /// attributes of &lt;plug-in&gt;, then &lt;model&gt;, &lt;firmware-download&gt;, &lt;file&gt; (firmware), &lt;capability&gt;,
        /// &lt;programming-barcode&gt; and &lt;parameters&gt; in the parameter XML of the preferences (top of PluginManager.cs).
        /// A path relative to Data/Plugins ("../MyArea/X.scnplg") or a full path names a plug-in of your own.
        /// </summary>
        public static ScannerPlugInVersion ImportPlugin(string fileName)
        {
            // Reading Manager first makes sure the library is started and its paths are set before
            // the plug-in manager is used.
            ApplicationManager manager = Manager;
            string pluginName = null;
            try
            {
                PluginManager.GetPluginManager().ImportPlugin(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Plugins", fileName), ref pluginName, ApplicationManager.GetCompatiblePluginVersions);
            }
            catch (PluginManagerException e) when (e.ID == ExceptionType.FirmwareFileExist)
            {
                // A plug-in that is already installed throws FirmwareFileExist, with the plug-in's
                // name as the message, so a second import falls back to the one that is installed.
                pluginName = e.Message;
            }
            return manager.GetScannerPluginVersion(pluginName);
        }
    }
}
