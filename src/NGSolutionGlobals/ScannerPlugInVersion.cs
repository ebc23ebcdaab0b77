using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace NGSolutionGlobals
{
    public class ScannerPlugInVersion
    {
        public int Build { get; set; }

        public Dictionary<GlobalEnumerations.NGScannerCapabilities, Capability> Capabilities { get; set; }

        public string CombinedFirmware { get; set; }

        public string DownloadURL { get; set; }

        public string Family { get; set; }

        public Dictionary<GlobalEnumerations.ScannerPluginFileTypes, string> FilePaths { get; set; }

        public string Firmware { get; set; }

        public Dictionary<string, string> FirmwareComponents { get; set; }

        public string FirmwareDisplayName { get; set; }

        public GlobalEnumerations.FirmwareDownloadCapabilities FirmwareDownloadCapability { get; set; }

        public Version FirmwareDownloadDriverVersion { get; set; }

        public string FullName { get; set; }

        public string FullNameEx { get; set; }

        public bool IsAvailable { get; set; }

        public List<string> Models { get; set; }

        public string Name { get; set; }

        private object _picture;
        public BitmapSource Picture
        {
            get { return (BitmapSource)_picture; }
            set { _picture = value; }
        }

        public string PluginName { get; set; }

        public string PluginNameEx { get; set; }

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

        public static bool operator >=(ScannerPlugInVersion a, ScannerPlugInVersion b)
        {
            throw new NotImplementedException();
        }

        public static bool operator <=(ScannerPlugInVersion a, ScannerPlugInVersion b)
        {
            throw new NotImplementedException();
        }
    }
}
