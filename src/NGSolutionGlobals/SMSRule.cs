using System;

namespace NGSolutionGlobals
{
    /// <summary>
    /// One rule (device group) of a package: the scanners of one plug-in, what is done to them and when.
    /// </summary>
    public class SMSRule
    {
        /// <summary>
        /// The configuration file loaded into the scanners.
        /// </summary>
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

        /// <summary>
        /// The plug-in file a package file carries for the rule.
        /// </summary>
        public string PluginFilename { get; set; }

        /// <summary>
        /// The full name (Family-Name-Revision) of the rule's plug-in, as a package file names it.
        /// </summary>
        public string PluginFullname { get; set; }

        public GlobalEnumerations.PluginStates PluginState { get; set; }

        public ParameterValue RecurrentPattern { get; set; }
    }
}
