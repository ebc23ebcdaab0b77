/*
 * Tracks one scanner in a job or session view: identity, firmware, plug-in, current activity, busy
 * and lock flags, a job ID and an untyped UserState for caller data. Scanner links it to an
 * RSMScanner record.
 */
using System;

namespace NGSolutionGlobals
{
    public class ScannerEx
    {
        public string ConfigurationName { get; set; }

        public long DSLJobID { get; set; }

        public string Firmware { get; set; }

        public int ID { get; set; }

        public bool IsBusy { get; set; }

        public bool IsCancelFWClicked { get; set; }

        public bool IsLock { get; set; }

        public string Model { get; set; }

        public int ParentScannerID { get; set; }

        public ScannerPlugInVersion Plugin { get; set; }

        public RSMScanner Scanner { get; set; }

        public GlobalEnumerations.ScannerActivities ScannerStatus { get; set; }

        public string SerialNumber { get; set; }

        public DateTime TimeStamp { get; set; }

        public object UserState { get; set; }
    }
}
