using System;

namespace NGSolutionGlobals
{
    public class SMSRule
    {
        public string ConfigFileSource { get; set; }

        public string DeviceName { get; set; }

        public bool DisableParameterBarcodeScanning { get; set; }

        public bool EnableConfigureScanner { get; set; }

        public bool EnableFirmwareDownload { get; set; }

        public bool EnableLogging { get; set; }

        public bool EventOnDateTime { get; set; }

        public bool EventOnScannerConnect { get; set; }

        public bool EventOnServiceStart { get; set; }

        public SMSGlobalData GlobalData { get; set; }

        public int Id { get; set; }

        public ScannerPlugInVersion Latest_Plugin { get; set; }

        public ParameterValue ManagementProtocol { get; set; }

        public DateTime OnDateTimeComplete { get; set; }

        public ScannerPlugInVersion Plugin { get; set; }

        public string PluginFilename { get; set; }

        public string PluginFullname { get; set; }

        public GlobalEnumerations.PluginStates PluginState { get; set; }

        public ParameterValue RecurrentPattern { get; set; }
    }
}
