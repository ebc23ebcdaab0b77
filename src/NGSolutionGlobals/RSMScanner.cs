/*
 * Holds what is known of one scanner reached through a host address: its identity, firmware,
 * plug-ins, state and an open set of named string properties. The constructor sets the serial
 * number, model and host address, and starts with an empty configuration name and an empty
 * property dictionary. Every other member keeps its default until set. A scanner can link a
 * secondary scanner and a scale.
 */
using System;
using System.Collections.Generic;
using System.Net;
using NGScannerCommunication;

namespace NGSolutionGlobals
{
    public class RSMScanner
    {
        public RSMScanner(string serialNumber, string model, IPAddress hostIPAddress)
        {
            SerialNumber = serialNumber;
            Model = model;
            HostIPAddress = hostIPAddress;
            ConfigName = "";
            Properties = new Dictionary<string, string>();
        }

        /// <summary>
        /// MemberwiseClone copies only references, so the clone gets a dictionary of its own here
        /// and property edits on either object stay apart; SecondaryScanner, Scale and the plug-ins
        /// remain shared.
        /// </summary>
        public RSMScanner Clone()
        {
            RSMScanner clone = (RSMScanner)MemberwiseClone();
            clone.Properties = new Dictionary<string, string>(Properties);
            return clone;
        }

        public string Activity { get; set; }

        public int BluetoothState { get; set; }

        public string ConfigFileVersion { get; set; }

        public string ConfigName { get; set; }

        public string DateOfManufacture { get; set; }

        public DateTime DateOfManufactureEx { get; set; }

        public string DateTimeStamp { get; set; }

        public string DateofEProgramming { get; set; }

        public string Firmware { get; set; }

        public IPAddress HostIPAddress { get; set; }

        public int Id { get; set; }

        public bool IsRSM2 { get; set; }

        public ScannerPlugInVersion LatestPlugIn { get; set; }

        public string Model { get; set; }

        public int ParentScannerID { get; set; }

        public ScannerPlugInVersion PlugIn { get; set; }

        public Dictionary<string, string> Properties { get; set; }

        public RSMScale Scale { get; set; }

        public GlobalEnumerations.ScannerCommunicationMode ScannerType { get; set; }

        public string SecondaryFirmware { get; set; }

        public string SecondaryModel { get; set; }

        public RSMScanner SecondaryScanner { get; set; }

        public string SerialNumber { get; set; }

        public string Status { get; set; }

        public string TimeStamp { get; set; }
    }
}
