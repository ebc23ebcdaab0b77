using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class ScannerPlugIn
    {
        public ScannerPlugIn(string family, string name)
        {
        }

        public void AddPluginVersion(ScannerPlugInVersion version)
        {
            throw new NotImplementedException();
        }

        public ScannerPlugInVersion CompatiblePluginVersion { get; set; }

        public GlobalEnumerations.CompatiblePluginVersionStates CompatiblePluginVersionState { get; set; }

        public string FullName { get; set; }

        public bool IsFirmwareDownloadSupported { get; set; }

        public ScannerPlugInVersion LatestPlugIn { get; set; }

        public List<string> Models { get; set; }

        public Dictionary<string, ScannerPlugInVersion> ScannerPlugInVersionList { get; set; }

        public GlobalEnumerations.ScannerPluginStatuses Status { get; set; }

        public GlobalEnumerations.NGPluginTypes Type { get; set; }
    }
}
