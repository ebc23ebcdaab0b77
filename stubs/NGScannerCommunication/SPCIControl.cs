// Stand-in for the RS-232 (SPCI) scanner driver: reads the simulated RS-232 scanners of ScannerSimulation (see RSMControl.cs).
using System;
using System.Linq;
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

        /// <summary>Opens the port of the RS-232 scanner with the scanner's firmware and reads its parameter buffer (attrib_list XML).</summary>
        public SPCIStatus GetConfiguration(SPCIScanner scanner, bool privilegeMode, out string dataBuffer)
        {
            dataBuffer = "";
            lock (ScannerSimulation.Sync)
            {
                SimulatedScanner simulated = ScannerSimulation.RS232Scanners.FirstOrDefault(s => s.Firmware == scanner.Firmware);
                if (simulated == null)
                {
                    return SPCIStatus.NOSCANNERDETECTED;
                }
                if (!simulated.Answers)
                {
                    return SPCIStatus.NOCONNECTED;
                }
                if (simulated.PortOpen)
                {
                    return SPCIStatus.INPROGRESS;
                }
                simulated.PortOpen = true;
                dataBuffer = "<attrib_list>" + string.Concat(simulated.Attributes.Where(a => privilegeMode || !a.Value.Privileged).Select(a => simulated.FormatAttribute(a.Key))) + "</attrib_list>";
            }
            return SPCIStatus.OK;
        }

        public void ReleaseScanner(SPCIScanner scanner)
        {
            lock (ScannerSimulation.Sync)
            {
                foreach (SimulatedScanner simulated in ScannerSimulation.RS232Scanners.Where(s => s.Firmware == scanner.Firmware))
                {
                    simulated.PortOpen = false;
                }
            }
        }
    }
}
