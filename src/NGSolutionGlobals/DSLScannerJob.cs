using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class DSLScannerJob
    {
        public DSLScannerJob(DSLScannerJobErrorTypes errorType)
        {
        }

        public string ConfigFilename { get; set; }

        public DSLScannerJobErrorTypes ErrorType { get; set; }

        public long ID { get; set; }

        public bool IsError { get; set; }

        public bool IsMultipleScanners { get; set; }

        public List<ScannerEx> PartialSelectedCradles { get; set; }

        public RSMScanner RSMScannerObject { get; set; }

        public Scanner ScannerObject { get; set; }

        public bool SomeBTScannersSelected { get; set; }

        public List<ScannerEx> TargetScannerList { get; set; }
    }
}
