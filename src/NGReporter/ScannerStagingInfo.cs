/*
 * Holds one staged scanner as text. StagingReportBase.Values lists its twelve fields, from family
 * first to status last, and each staging report's Columns pick from that list.
 */
using System;

namespace NGReporter
{
    public class ScannerStagingInfo
    {
        public string Activity { get; set; }

        public string ConfigFileName { get; set; }

        public string ConfigFileVersion { get; set; }

        public string DateTimeStamp { get; set; }

        public string DateofEProg { get; set; }

        public string DateofManufacture { get; set; }

        public string FirmwareVersion { get; set; }

        public string HostName { get; set; }

        public string Status { get; set; }

        public string modelNumber { get; set; }

        public string scannerFamily { get; set; }

        public string serialNumber { get; set; }
    }
}
