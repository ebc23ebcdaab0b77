// Stand-in for the RS-232 (SPCI) scanner driver: simulated scanners held in memory.
using System;
using NGSolutionGlobals;

namespace NGScannerCommunication
{
    public class SPCIControl
    {
        private static SPCIControl _instance;

        public static SPCIControl Instance()
        {
            if (_instance == null)
            {
                _instance = new SPCIControl();
            }
            return _instance;
        }

        public SPCIStatus GetConfiguration(SPCIScanner scanner, bool privilegeMode, out string dataBuffer)
        {
            throw new NotImplementedException();
        }

        public void ReleaseScanner(SPCIScanner scanner)
        {
            throw new NotImplementedException();
        }
    }
}
