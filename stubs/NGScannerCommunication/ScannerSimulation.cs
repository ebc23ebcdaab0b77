// Stand-in for the scanners on the USB and RS-232 ports: their state, read from the simulation file (see RSMControl.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Xml.Linq;
using Microsoft.Win32;
using NGSolutionGlobals;

namespace NGScannerCommunication
{
    public class SimulatedAttribute
    {
        public string DataType { get; set; }

        public string Value { get; set; }

        public string StoredValue { get; set; }

        public bool Privileged { get; set; }
    }

    public class SimulatedScanner
    {
        private static readonly string[] KnownAttributes = { "id", "model", "serial", "firmware", "mode", "bluetooth-state", "date-of-manufacture", "cable", "answers" };

        internal SimulatedScanner(XElement element, int id, int parentId)
        {
            Id = (int?)element.Attribute("id") ?? id;
            ParentId = parentId;
            Model = (string)element.Attribute("model") ?? "";
            Serial = (string)element.Attribute("serial") ?? "";
            Firmware = (string)element.Attribute("firmware") ?? "";
            DateOfManufacture = (string)element.Attribute("date-of-manufacture") ?? "";
            Cable = (string)element.Attribute("cable");
            BluetoothState = (int?)element.Attribute("bluetooth-state") ?? 0;
            Answers = (bool?)element.Attribute("answers") ?? true;
            if (element.Attribute("mode") != null)
            {
                Mode = (GlobalEnumerations.ScannerCommunicationMode)Enum.Parse(typeof(GlobalEnumerations.ScannerCommunicationMode), (string)element.Attribute("mode"));
            }
            Properties = element.Attributes().Where(a => !KnownAttributes.Contains(a.Name.LocalName)).ToDictionary(a => a.Name.LocalName, a => a.Value);
            Attributes = new Dictionary<string, SimulatedAttribute>
            {
                { "533", new SimulatedAttribute { DataType = "S", Value = Model, StoredValue = Model } },
                { "534", new SimulatedAttribute { DataType = "S", Value = Serial, StoredValue = Serial } }
            };
            foreach (XElement attribute in element.Elements("attribute"))
            {
                Attributes[(string)attribute.Attribute("id")] = new SimulatedAttribute
                {
                    DataType = (string)attribute.Attribute("datatype"),
                    Value = attribute.Value,
                    StoredValue = attribute.Value,
                    Privileged = (bool?)attribute.Attribute("privileged") ?? false
                };
            }
            BeeperLEDCodes = new List<int>();
        }

        public int Id { get; private set; }

        public int ParentId { get; private set; }

        public string Model { get; private set; }

        public string Serial { get; private set; }

        public string Firmware { get; private set; }

        public string DateOfManufacture { get; private set; }

        /// <summary>Cable type of the extended asset information (hex, e.g. "0x0C"); null when the scanner does not report it.</summary>
        public string Cable { get; private set; }

        public int BluetoothState { get; private set; }

        public GlobalEnumerations.ScannerCommunicationMode Mode { get; private set; }

        /// <summary>False: the scanner is on the port but answers no request.</summary>
        public bool Answers { get; set; }

        public Dictionary<string, string> Properties { get; private set; }

        public Dictionary<string, SimulatedAttribute> Attributes { get; private set; }

        /// <summary>Every beeper/LED code the scanner was sent, in order.</summary>
        public List<int> BeeperLEDCodes { get; private set; }

        public int Reboots { get; set; }

        /// <summary>RS-232: the port is held by a reading that has not released it.</summary>
        public bool PortOpen { get; set; }

        internal string FormatAttribute(string id)
        {
            SimulatedAttribute attribute = Attributes[id];
            return "<attribute><id>" + id + "</id><datatype>" + attribute.DataType + "</datatype><value>" + SecurityElement.Escape(attribute.Value) + "</value></attribute>";
        }

        internal void Reboot()
        {
            foreach (SimulatedAttribute attribute in Attributes.Values)
            {
                attribute.Value = attribute.StoredValue;
            }
            Reboots++;
        }
    }

    public static class ScannerSimulation
    {
        public const string FileVariable = "NG_SCANNER_SIMULATION";

        internal static readonly object Sync = new object();

        static ScannerSimulation()
        {
            Load(Environment.GetEnvironmentVariable(FileVariable));
        }

        /// <summary>USB scanners, cradles followed by the scanners they hold.</summary>
        public static List<SimulatedScanner> Scanners { get; private set; }

        public static List<SimulatedScanner> RS232Scanners { get; private set; }

        public static bool AutoSwitching { get; internal set; }

        /// <summary>Replaces the connected scanners with those of the file (none when path is empty).</summary>
        public static void Load(string path)
        {
            List<SimulatedScanner> usb = new List<SimulatedScanner>();
            List<SimulatedScanner> rs232 = new List<SimulatedScanner>();
            if (!string.IsNullOrEmpty(path))
            {
                XElement root = XElement.Load(path);
                foreach (XElement element in root.Elements("scanner"))
                {
                    Add(element, 0, usb);
                }
                foreach (XElement element in root.Elements("rs232"))
                {
                    rs232.Add(new SimulatedScanner(element, rs232.Count + 1, 0));
                }
            }
            lock (Sync)
            {
                Scanners = usb;
                RS232Scanners = rs232;
            }
            // as Windows does, the registry keeps each USB device plugged in: Enum\USB\VID_<vendor>&PID_<product>\<serial>
            using (RegistryKey devices = Registry.LocalMachine.CreateSubKey(RSMControl.UsbDevicesKey))
            {
                foreach (SimulatedScanner scanner in usb.Where(s => s.ParentId == 0))
                {
                    devices.CreateSubKey("VID_05E0&PID_" + scanner.Id.ToString("X4") + "\\" + scanner.Serial).Close();
                }
            }
        }

        private static void Add(XElement element, int parentId, List<SimulatedScanner> scanners)
        {
            SimulatedScanner scanner = new SimulatedScanner(element, scanners.Count + 1, parentId);
            scanners.Add(scanner);
            foreach (XElement child in element.Elements("scanner"))
            {
                Add(child, scanner.Id, scanners);
            }
        }
    }
}
