// Stand-in for the CoreScanner driver (RSM over USB): simulated scanners held in memory.
using System;
using System.Collections.Generic;
using NGSolutionGlobals;

namespace NGScannerCommunication
{
    public class RSMControl
    {
        private static RSMControl _instance;
        private IScannerDataProvider _dataProvider;
        private List<RSMScanner> _scanners = new List<RSMScanner>();
        private bool _autoSwitching;

        private RSMControl(IScannerDataProvider dataProvider)
        {
            _dataProvider = dataProvider;
        }

        public static RSMControl Instance(IScannerDataProvider dataProvider)
        {
            if (_instance == null)
            {
                _instance = new RSMControl(dataProvider);
            }
            return _instance;
        }

        public void CancelAsync(object userState)
        {
            throw new NotImplementedException();
        }

        public void Cleanup()
        {
            _scanners.Clear();
        }

        public RSMStatus ControlBeeperLED(RSMScanner scanner, List<int> codeList, TimeSpan delay)
        {
            throw new NotImplementedException();
        }

        public RSMStatus ControlBeeperLED(RSMScanner scanner, List<BeeperLEDCode> codeList, TimeSpan delay)
        {
            throw new NotImplementedException();
        }

        public bool EnterPrivilegeModeWhenProgramming { get; set; }

        public RSMStatus GetAllScannerAttributes(RSMScanner scanner, out string attributeListXml)
        {
            throw new NotImplementedException();
        }

        public bool GetExtendedAssetInfo(int scannerID, out string cableType)
        {
            throw new NotImplementedException();
        }

        public List<RSMScanner> GetLocalScannerListRaw()
        {
            return new List<RSMScanner>(_scanners);
        }

        public List<RSMScanner> GetLocalScanners()
        {
            throw new NotImplementedException();
        }

        public void GetLocalScannersAsync(Guid requestID)
        {
            throw new NotImplementedException();
        }

        public RSMStatus GetScannerAttributes(RSMScanner scanner, string attributeList, out string output)
        {
            throw new NotImplementedException();
        }

        public void RebootAllScanners()
        {
        }

        public void RebootDevice(RSMScanner scanner)
        {
            throw new NotImplementedException();
        }

        public RSMStatus RefreshScanner(ref RSMScanner scanner)
        {
            throw new NotImplementedException();
        }

        public event RSMScannerDiscoveryEventHandler ScannersFound;

        public RSMStatus SetAttributes(RSMScanner scanner, string attributeListXml, bool persistent)
        {
            throw new NotImplementedException();
        }

        public void SetCoreScannerAutoSwitching(bool enable)
        {
            _autoSwitching = enable;
        }

        public void UninstallDevices()
        {
            throw new NotImplementedException();
        }

        public RSMStatus UpdateTopology(ref RSMScanner scanner)
        {
            throw new NotImplementedException();
        }
    }
}
