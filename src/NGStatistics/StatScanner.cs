/*
 * Gathers what is known about one scanner whose statistics are shown. This covers its identity and
 * firmware details, where the data came from (a live RSMScanner or a statistics file), its plug-in
 * and notes, and the statistics keyed by statistic id with their time stamp. Statistics starts
 * empty, so its Count is valid before any read.
 */
using System;
using System.Collections.Generic;
using NGSolutionGlobals;

namespace NGStatistics
{
    public class StatScanner
    {
        public string ConfigName { get; set; }

        public string DateOfManu { get; set; }

        public string Filename { get; set; }

        public string Firmware { get; set; }

        public string FirmwareDisplayName { get; set; }

        public bool IsMetricsSupported { get; set; }

        public bool IsSavedToPC { get; set; }

        public string Model { get; set; }

        public string Notes { get; set; }

        public ScannerPlugInVersion Plugin { get; set; }

        public RSMScanner Scanner { get; set; }

        public string SerialNumber { get; set; }

        public Dictionary<string, StatItem> Statistics { get; set; } = new Dictionary<string, StatItem>();

        public DateTime TimeStamp { get; set; }
    }
}
