using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class ADFGlobalData
    {
        public ADFActionLibrary ActionLibrary { get; set; }

        public Dictionary<string, ADFKeyCodeGroup> KeyCodeGroups { get; set; }

        public string AppendATabADFBuffer { get; set; }

        public string AppendAnEnterADFBuffer { get; set; }
    }
}
