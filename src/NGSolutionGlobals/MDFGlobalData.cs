using System;
using System.Collections.Generic;
using NGReporter;

namespace NGSolutionGlobals
{
    public class MDFGlobalData
    {
        public MDFActionLibrary ActionLibrary { get; set; }

        public Dictionary<string, BarcodeList> BarcodeTypes { get; set; }

        public string BuildBlksVersion { get; set; }

        public string FSVersion { get; set; }

        public string Version { get; set; }
    }
}
