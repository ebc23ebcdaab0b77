/*
 * ADF data shared by all rules: the action library, key-code groups by name, and the buffers that
 * append a Tab or an Enter. BufferSize limits the rules ADFParaCat.MemoryRefresh fits, and
 * ActionMemChunkSize caps one rule's action bytes.
 */
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class ADFGlobalData
    {
        public ADFActionLibrary ActionLibrary { get; set; } = new ADFActionLibrary();

        public Dictionary<string, ADFKeyCodeGroup> KeyCodeGroups { get; set; } = new Dictionary<string, ADFKeyCodeGroup>();

        public string AppendATabADFBuffer { get; set; }

        public string AppendAnEnterADFBuffer { get; set; }

        internal string Version { get; set; }

        internal int ActionMemChunkSize { get; set; }

        internal int BufferSize { get; set; }
    }
}
