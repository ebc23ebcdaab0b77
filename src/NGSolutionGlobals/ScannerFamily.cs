using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class ScannerFamily
    {
        public ScannerFamily(string name)
        {
        }

        public string Name { get; set; }

        public List<ScannerPlugIn> ScannerPlugInList { get; set; }
    }
}
