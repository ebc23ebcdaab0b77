using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class MDFGlobalData
    {
        public MDFActionLibrary ActionLibrary { get; set; }

        /// <summary>The barcode types MDF can select, by their MDF value.</summary>
        public Dictionary<string, BarcodeList> BarcodeTypes { get; set; }

        public string BuildBlksVersion { get; set; }

        public string FSVersion { get; set; }

        public string Version { get; set; }
    }
}
