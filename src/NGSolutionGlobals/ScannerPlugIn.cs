using System;
using System.Collections.Generic;
using System.Linq;

namespace NGSolutionGlobals
{
    /// <summary>
    /// A scanner plug-in (family and name) with its versions, the latest first.
    /// </summary>
    public class ScannerPlugIn
    {
        private readonly string _family;
        private readonly string _name;

        public ScannerPlugIn(string family, string name)
        {
            _family = family;
            _name = name;
        }

        /// <summary>
        /// Adds a version the plug-in does not hold yet, keeping the list ordered from the latest version down.
        /// </summary>
        public void AddPluginVersion(ScannerPlugInVersion version)
        {
            if (ScannerPlugInVersionList.ContainsKey(version.FullNameEx))
                return;
            List<ScannerPlugInVersion> versions = ScannerPlugInVersionList.Values.ToList();
            versions.Add(version);
            versions.Sort((a, b) => ScannerPlugInVersion.Compare(b, a));
            ScannerPlugInVersionList = versions.ToDictionary(v => v.FullNameEx);
            LatestPlugIn = versions[0];
            Type = LatestPlugIn.Type;
            Models.AddRange(version.Models.Except(Models).ToList());
            IsFirmwareDownloadSupported |= version.FilePaths.ContainsKey(GlobalEnumerations.ScannerPluginFileTypes.EntryPoint);
        }

        public ScannerPlugInVersion CompatiblePluginVersion { get; set; }

        public GlobalEnumerations.CompatiblePluginVersionStates CompatiblePluginVersionState { get; set; }

        public string FullName
        {
            get { return _family + "-" + _name; }
        }

        public bool IsFirmwareDownloadSupported { get; set; }

        public ScannerPlugInVersion LatestPlugIn { get; set; }

        public List<string> Models { get; set; } = new List<string>();

        public Dictionary<string, ScannerPlugInVersion> ScannerPlugInVersionList { get; set; } = new Dictionary<string, ScannerPlugInVersion>();

        public GlobalEnumerations.ScannerPluginStatuses Status { get; set; }

        public GlobalEnumerations.NGPluginTypes Type { get; set; }

        /// <summary>
        /// Plug-ins are the same when family, name and type are (the web update compares them so).
        /// </summary>
        public override bool Equals(object obj)
        {
            ScannerPlugIn other = obj as ScannerPlugIn;
            return other != null && other.FullName == FullName && other.Type == Type;
        }

        public override int GetHashCode()
        {
            return FullName.GetHashCode();
        }
    }
}
