/*
 * A job record for configuring scanners: its target scanners, the configuration file, the scanner
 * objects, and an error type.
 */
using System.Collections.Generic;
using System.Threading;

namespace NGSolutionGlobals
{
    /// <summary>
    /// A mass-configuration job: the scanners it targets, the configuration or firmware they get, or why it cannot run.
    /// </summary>
    public class DSLScannerJob
    {
        private static long lastID;

        public DSLScannerJob(DSLScannerJobErrorTypes errorType)
        {
            // Interlocked keeps IDs unique across threads: the first job gets 1, the next 2, and
            // so on for the life of the process.
            ID = Interlocked.Increment(ref lastID);
            ErrorType = errorType;
            // Derived only here; setting ErrorType later does not update IsError.
            IsError = errorType != DSLScannerJobErrorTypes.NoError;
            // Both lists start empty, not null.
            TargetScannerList = new List<ScannerEx>();
            PartialSelectedCradles = new List<ScannerEx>();
        }

        public string ConfigFilename { get; set; }

        public DSLScannerJobErrorTypes ErrorType { get; set; }

        public long ID { get; private set; }

        public bool IsError { get; set; }

        public bool IsMultipleScanners { get; set; }

        public List<ScannerEx> PartialSelectedCradles { get; set; }

        public RSMScanner RSMScannerObject { get; set; }

        public Scanner ScannerObject { get; set; }

        public bool SomeBTScannersSelected { get; set; }

        public List<ScannerEx> TargetScannerList { get; set; }
    }
}
