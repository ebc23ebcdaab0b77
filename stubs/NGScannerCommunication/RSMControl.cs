// Stand-in for the CoreScanner driver (RSM over USB): works on the simulated scanners of ScannerSimulation.
// The environment variable NG_SCANNER_SIMULATION names the XML file describing the connected scanners
// (tests replace them with ScannerSimulation.Load(path)); unset, no scanner is connected:
// <scanners>
//   <scanner id="1" model="DS4308-SR00007ZZWW" serial="S1" firmware="PAAAJS00-001-R00" date-of-manufacture="2015-01-10"
//            mode="USBIBMHID" bluetooth-state="1" cable="0x0C" answers="false" DeviceClass="Cordless Cradle">
//     <attribute id="616" datatype="S">Line1</attribute>      (privileged="true": read/written in privilege mode only)
//     <scanner …/>                                             (a scanner held by this cradle: ParentScannerID = 1)
//   </scanner>
//   <rs232 model="…" firmware="…"><attribute …/></rs232>      (an RS-232 scanner, found by its firmware)
// </scanners>
// Every attribute is optional; id counts up in document order; 533/534 answer model/serial; 20011 >= 2.0 makes the
// scanner RSM 2; attributes other than those shown become RSMScanner.Properties; answers="false" = a scanner that does not answer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Linq;
using Microsoft.Win32;
using NGSolutionGlobals;

namespace NGScannerCommunication
{
    public class RSMControl
    {
        internal const string UsbDevicesKey = @"SYSTEM\CurrentControlSet\Enum\USB";
        private static RSMControl _instance;
        private IScannerDataProvider _dataProvider;
        private HashSet<object> _pendingRequests = new HashSet<object>();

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

        public event RSMScannerDiscoveryEventHandler ScannersFound;

        public bool EnterPrivilegeModeWhenProgramming { get; set; }

        #region Discovery

        public List<RSMScanner> GetLocalScannerListRaw()
        {
            lock (ScannerSimulation.Sync)
            {
                return ScannerSimulation.Scanners.Select(s => Describe(new RSMScanner(s.Serial, s.Model, IPAddress.Loopback), s)).ToList();
            }
        }

        public List<RSMScanner> GetLocalScanners()
        {
            List<RSMScanner> scanners = GetLocalScannerListRaw();
            foreach (RSMScanner scanner in scanners)
            {
                RSMScanner refreshed = scanner;
                RefreshScanner(ref refreshed);
            }
            return scanners;
        }

        public void GetLocalScannersAsync(Guid requestID)
        {
            lock (_pendingRequests)
            {
                _pendingRequests.Add(requestID);
            }
            new Thread(() =>
            {
                List<RSMScanner> scanners = GetLocalScanners();
                bool pending;
                lock (_pendingRequests)
                {
                    pending = _pendingRequests.Remove(requestID);
                }
                RSMScannerDiscoveryEventHandler handler = ScannersFound;
                if (pending && handler != null)
                {
                    handler(this, new RSMScannerDiscoveryArgs { Scanners = scanners });
                }
            }) { IsBackground = true }.Start();
        }

        public void CancelAsync(object userState)
        {
            lock (_pendingRequests)
            {
                _pendingRequests.Remove(userState);
            }
        }

        /// <summary>Describes the scanner anew, with the scanner its cradle holds and its plug-ins (also when it does not answer).</summary>
        public RSMStatus RefreshScanner(ref RSMScanner scanner)
        {
            RSMStatus status = UpdateTopology(ref scanner);
            if (status != RSMStatus.ScannerInexistant)
            {
                if (string.IsNullOrEmpty(scanner.SecondaryModel))
                {
                    scanner.PlugIn = _dataProvider.GetScannerPluginVersion(scanner.Model, scanner.Firmware);
                }
                else
                {
                    scanner.PlugIn = _dataProvider.GetCombinedScannerPluginVersion(scanner.Model, scanner.Firmware, "", scanner.SecondaryModel, scanner.SecondaryFirmware, scanner.BluetoothState);
                }
                scanner.LatestPlugIn = _dataProvider.GetLatestScannerPluginVersion(scanner.Model, scanner.Firmware);
            }
            return status;
        }

        /// <summary>Describes the scanner anew with the model and firmware of the scanner its cradle holds (none: empty).</summary>
        public RSMStatus UpdateTopology(ref RSMScanner scanner)
        {
            SimulatedScanner simulated;
            RSMStatus status = Reach(scanner, out simulated);
            if (simulated != null)
            {
                SimulatedScanner held;
                lock (ScannerSimulation.Sync)
                {
                    held = ScannerSimulation.Scanners.FirstOrDefault(s => s.ParentId == simulated.Id);
                }
                Describe(scanner, simulated);
                scanner.SecondaryModel = held == null ? "" : held.Model;
                scanner.SecondaryFirmware = held == null ? "" : held.Firmware;
            }
            return status;
        }

        private static RSMScanner Describe(RSMScanner scanner, SimulatedScanner simulated)
        {
            DateTime dateOfManufacture;
            scanner.Id = simulated.Id;
            scanner.ParentScannerID = simulated.ParentId;
            scanner.Firmware = simulated.Firmware;
            scanner.DateOfManufacture = simulated.DateOfManufacture;
            if (DateTime.TryParse(simulated.DateOfManufacture, out dateOfManufacture))
            {
                scanner.DateOfManufactureEx = dateOfManufacture;
            }
            scanner.ScannerType = simulated.Mode;
            scanner.BluetoothState = simulated.BluetoothState;
            scanner.Properties = new Dictionary<string, string>(simulated.Properties);
            SimulatedAttribute rsmVersion;
            Version version;
            scanner.IsRSM2 = simulated.Attributes.TryGetValue("20011", out rsmVersion) && Version.TryParse(rsmVersion.Value, out version) && version >= new Version(2, 0);
            return scanner;
        }

        #endregion

        #region Attributes

        /// <summary>Finds the simulated scanner a request goes to (null when gone); success when it answers.</summary>
        private static RSMStatus Reach(RSMScanner scanner, out SimulatedScanner simulated)
        {
            lock (ScannerSimulation.Sync)
            {
                simulated = scanner == null ? null : ScannerSimulation.Scanners.FirstOrDefault(s => s.Id == scanner.Id && s.Serial == scanner.SerialNumber);
            }
            if (simulated == null)
            {
                return RSMStatus.ScannerInexistant;
            }
            return simulated.Answers ? RSMStatus.RSM_SUCCESS : RSMStatus.RSM_NO_RESPONSE_FAILED;
        }

        /// <summary>attributeList: "&lt;attrib_list&gt;533,534&lt;/attrib_list&gt;"; output: the attributes with datatype and value.</summary>
        public RSMStatus GetScannerAttributes(RSMScanner scanner, string attributeList, out string output)
        {
            output = "";
            SimulatedScanner simulated;
            RSMStatus status = Reach(scanner, out simulated);
            if (status != RSMStatus.RSM_SUCCESS)
            {
                return status;
            }
            List<string> ids = XElement.Parse(attributeList).Value.Split(',').Select(id => id.Trim()).ToList();
            lock (ScannerSimulation.Sync)
            {
                if (!ids.All(id => IsAccessible(simulated, id)))
                {
                    return RSMStatus.RSM_INV_ATTRIBUTE;
                }
                output = "<attrib_list>" + string.Concat(ids.Select(simulated.FormatAttribute)) + "</attrib_list>";
            }
            return RSMStatus.RSM_SUCCESS;
        }

        /// <summary>attributeListXml: "&lt;attrib_list&gt;&lt;attribute&gt;1&lt;/attribute&gt;…": the ids the scanner has.</summary>
        public RSMStatus GetAllScannerAttributes(RSMScanner scanner, out string attributeListXml)
        {
            attributeListXml = "";
            SimulatedScanner simulated;
            RSMStatus status = Reach(scanner, out simulated);
            if (status == RSMStatus.RSM_SUCCESS)
            {
                lock (ScannerSimulation.Sync)
                {
                    attributeListXml = new XElement("attrib_list", simulated.Attributes.Keys.OrderBy(int.Parse).Select(id => new XElement("attribute", id))).ToString(SaveOptions.DisableFormatting);
                }
            }
            return status;
        }

        /// <summary>Sets all the attributes of the list or, when one is unknown, none; persistent ones survive a reboot.</summary>
        public RSMStatus SetAttributes(RSMScanner scanner, string attributeListXml, bool persistent)
        {
            SimulatedScanner simulated;
            RSMStatus status = Reach(scanner, out simulated);
            if (status != RSMStatus.RSM_SUCCESS)
            {
                return status;
            }
            List<XElement> attributes = XElement.Parse(attributeListXml).Elements("attribute").ToList();
            lock (ScannerSimulation.Sync)
            {
                if (!attributes.All(a => IsAccessible(simulated, (string)a.Element("id"))))
                {
                    return RSMStatus.RSM_INV_ATTRIBUTE;
                }
                foreach (XElement attribute in attributes)
                {
                    SimulatedAttribute target = simulated.Attributes[(string)attribute.Element("id")];
                    target.Value = (string)attribute.Element("value");
                    if (persistent)
                    {
                        target.StoredValue = target.Value;
                    }
                }
            }
            return RSMStatus.RSM_SUCCESS;
        }

        private bool IsAccessible(SimulatedScanner simulated, string id)
        {
            SimulatedAttribute attribute;
            return id != null && simulated.Attributes.TryGetValue(id, out attribute) && (!attribute.Privileged || EnterPrivilegeModeWhenProgramming);
        }

        /// <summary>Cable type from the extended asset information; false when the scanner does not report one.</summary>
        public bool GetExtendedAssetInfo(int scannerID, out string cableType)
        {
            SimulatedScanner simulated;
            lock (ScannerSimulation.Sync)
            {
                simulated = ScannerSimulation.Scanners.FirstOrDefault(s => s.Id == scannerID);
            }
            cableType = simulated == null || !simulated.Answers ? null : simulated.Cable;
            return cableType != null;
        }

        #endregion

        #region Beeper, LEDs, reboot

        public RSMStatus ControlBeeperLED(RSMScanner scanner, List<int> codeList, TimeSpan delay)
        {
            SimulatedScanner simulated;
            RSMStatus status = Reach(scanner, out simulated);
            for (int i = 0; status == RSMStatus.RSM_SUCCESS && i < codeList.Count; i++)
            {
                if (i > 0)
                {
                    Thread.Sleep(delay);
                }
                lock (ScannerSimulation.Sync)
                {
                    simulated.BeeperLEDCodes.Add(codeList[i]);
                }
            }
            return status;
        }

        public RSMStatus ControlBeeperLED(RSMScanner scanner, List<BeeperLEDCode> codeList, TimeSpan delay)
        {
            return ControlBeeperLED(scanner, codeList.Select(code => (int)code).ToList(), delay);
        }

        /// <summary>The scanner restarts: values set without persistence are lost.</summary>
        public void RebootDevice(RSMScanner scanner)
        {
            SimulatedScanner simulated;
            if (Reach(scanner, out simulated) == RSMStatus.RSM_SUCCESS)
            {
                lock (ScannerSimulation.Sync)
                {
                    simulated.Reboot();
                }
            }
        }

        public void RebootAllScanners()
        {
            lock (ScannerSimulation.Sync)
            {
                foreach (SimulatedScanner simulated in ScannerSimulation.Scanners.Where(s => s.Answers))
                {
                    simulated.Reboot();
                }
            }
        }

        #endregion

        #region Driver

        public void SetCoreScannerAutoSwitching(bool enable)
        {
            ScannerSimulation.AutoSwitching = enable;
        }

        /// <summary>Removes from the registry the USB devices of the scanner vendor (VID_05E0) that are not connected.</summary>
        public void UninstallDevices()
        {
            List<string> connected;
            lock (ScannerSimulation.Sync)
            {
                connected = ScannerSimulation.Scanners.Select(s => s.Serial.ToUpperInvariant()).ToList();
            }
            using (RegistryKey usb = Registry.LocalMachine.OpenSubKey(UsbDevicesKey, true))
            {
                if (usb == null)
                {
                    return;
                }
                foreach (string deviceType in usb.GetSubKeyNames().Where(k => k.StartsWith("VID_05E0", StringComparison.OrdinalIgnoreCase)))
                {
                    using (RegistryKey devices = usb.OpenSubKey(deviceType, true))
                    {
                        foreach (string device in devices.GetSubKeyNames().Where(d => !connected.Contains(d.ToUpperInvariant())))
                        {
                            devices.DeleteSubKeyTree(device);
                        }
                    }
                }
            }
        }

        /// <summary>Closes the connection to the driver: no more events, pending requests dropped.</summary>
        public void Cleanup()
        {
            ScannersFound = null;
            lock (_pendingRequests)
            {
                _pendingRequests.Clear();
            }
        }

        #endregion
    }
}
