using System.Collections.Generic;
using NGWebServiceManager;

namespace NGSolutionGlobals
{
    /// <summary>
    /// What a check for updates found: application files, new and updated plug-ins, and the plug-ins that failed.
    /// </summary>
    public class WebUpdates
    {
        public string ApplicationUpdateVersion { get; set; }

        public List<ApplicationUpdate> ApplicationUpdates { get; set; } = new List<ApplicationUpdate>();

        public List<ScannerPlugInVersion> CorruptedPlugins { get; set; } = new List<ScannerPlugInVersion>();

        public GlobalEnumerations.WebUpdateFileTypes CurrentType { get; set; }

        public bool IsValid { get; set; }

        public List<ScannerPlugInVersion> NewPlugins { get; set; } = new List<ScannerPlugInVersion>();

        public List<ScannerPlugInVersion> PluginUpdates { get; set; } = new List<ScannerPlugInVersion>();
    }
}
