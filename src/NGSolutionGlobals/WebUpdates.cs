using System;
using System.Collections.Generic;
using NGWebServiceManager;

namespace NGSolutionGlobals
{
    public class WebUpdates
    {
        public string ApplicationUpdateVersion { get; set; }

        public List<ApplicationUpdate> ApplicationUpdates { get; set; }

        public List<ScannerPlugInVersion> CorruptedPlugins { get; set; }

        public GlobalEnumerations.WebUpdateFileTypes CurrentType { get; set; }

        public bool IsValid { get; set; }

        public List<ScannerPlugInVersion> NewPlugins { get; set; }

        public List<ScannerPlugInVersion> PluginUpdates { get; set; }
    }
}
