using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace NGSolutionGlobals
{
    /// <summary>
    /// One version (revision) of a scanner plug-in: its metadata, as a plug-in file describes it.
    /// </summary>
    public class ScannerPlugInVersion
    {
        public int Build { get; set; }

        public Dictionary<GlobalEnumerations.NGScannerCapabilities, Capability> Capabilities { get; set; } = new Dictionary<GlobalEnumerations.NGScannerCapabilities, Capability>();

        public string CombinedFirmware { get; set; }

        public string DownloadURL { get; set; }

        public string Family { get; set; }

        public Dictionary<GlobalEnumerations.ScannerPluginFileTypes, string> FilePaths { get; set; } = new Dictionary<GlobalEnumerations.ScannerPluginFileTypes, string>();

        public string Firmware { get; set; }

        /// <summary>
        /// Firmware of each component of a combined plug-in (cradle and scanner), by model.
        /// </summary>
        public Dictionary<string, string> FirmwareComponents { get; set; } = new Dictionary<string, string>();

        public string FirmwareDisplayName { get; set; }

        public GlobalEnumerations.FirmwareDownloadCapabilities FirmwareDownloadCapability { get; set; } = GlobalEnumerations.FirmwareDownloadCapabilities.Unknown;

        public Version FirmwareDownloadDriverVersion { get; set; }

        /// <summary>
        /// Family-Name-Revision, the name configuration files and the plug-in library know the version by.
        /// </summary>
        public string FullNameEx
        {
            get { return PluginName + "-" + Revision; }
        }

        public string FullName
        {
            get { return FullNameEx; }
        }

        public bool IsAvailable { get; set; }

        public List<string> Models { get; set; } = new List<string>();

        public string Name { get; set; }

        private object _picture;
        public BitmapSource Picture
        {
            get { return (BitmapSource)_picture; }
            set { _picture = value; }
        }

        /// <summary>
        /// Family-Name: the plug-in, whatever its revision.
        /// </summary>
        public string PluginName
        {
            get { return Family + "-" + Name; }
        }

        public string PluginNameEx
        {
            get { return FullNameEx; }
        }

        public DateTime ReleaseDate { get; set; }

        public string Revision { get; set; }

        public double RSMVersion { get; set; }

        public double SchemaVersion { get; set; }

        public long Size { get; set; }

        public GlobalEnumerations.NGPluginTypes Type { get; set; }

        public GlobalEnumerations.CompatiblePluginVersionStates CompatiblePluginState { get; set; }

        public string ConnectedScannerFirmware { get; set; }

        public string ConnectedScannerModel { get; set; }

        public bool IsConnected { get; set; }

        public bool IsLatest { get; set; }

        /// <summary>
        /// Orders versions: a later revision, or the same revision with a later build, is greater.
        /// </summary>
        public static int Compare(ScannerPlugInVersion a, ScannerPlugInVersion b)
        {
            int result = string.Compare(a.Revision, b.Revision);
            return result != 0 ? result : a.Build.CompareTo(b.Build);
        }

        public static bool operator >=(ScannerPlugInVersion a, ScannerPlugInVersion b)
        {
            return Compare(a, b) >= 0;
        }

        public static bool operator <=(ScannerPlugInVersion a, ScannerPlugInVersion b)
        {
            return Compare(a, b) <= 0;
        }
    }
}
