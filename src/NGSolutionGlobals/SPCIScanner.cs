/*
 * Holds descriptive text about one scanner (activity, status, configuration name, firmware and
 * dates, all as strings) and the plug-in version it uses.
 */
using System;

namespace NGSolutionGlobals
{
    public class SPCIScanner
    {
        public string Activity { get; set; }

        public string ConfigFileVersion { get; set; }

        public string ConfigName { get; set; }

        public string DateOfManufacture { get; set; }

        public string DateTimeStamp { get; set; }

        public string DateofEProgramming { get; set; }

        public string Firmware { get; set; }

        public ScannerPlugInVersion PlugIn { get; set; }

        public string Status { get; set; }
    }
}
