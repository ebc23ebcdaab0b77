using System;

namespace NGSolutionGlobals
{
    public class FlexiScriptManager
    {
        public static FlexiScriptManager Instance { get; } = new FlexiScriptManager();

        public bool IsFlexiScriptBufferChanged(Scanner scanner)
        {
            throw new NotImplementedException();
        }

        public void Process(Scanner scanner)
        {
            throw new NotImplementedException();
        }

        public void RefreshMemory(ref MDFParaCat mdfParaCat)
        {
            throw new NotImplementedException();
        }

        public void RefreshMemory(ref UDIParsingParaCat udiParaCat)
        {
            throw new NotImplementedException();
        }
    }
}
