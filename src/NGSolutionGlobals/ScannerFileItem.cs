/*
 * Describes one scanner file and what was read from it. The constructor records the file type,
 * plug-in, model and serial number, and checks once whether the path exists. The path itself is
 * not kept, and the remaining properties are filled in afterwards.
 */
using System;
using System.IO;

namespace NGSolutionGlobals
{
    /// <summary>
    /// A scanner file (statistics, staging configuration) and what its content says about the scanner.
    /// </summary>
    public class ScannerFileItem
    {
        public ScannerFileItem(string filePath, GlobalEnumerations.FileTypes fileType, ScannerPlugInVersion plugin, string model, string serialNumber)
        {
            // Checked only here; a file created or deleted later does not change FileAvailable.
            FileAvailable = File.Exists(filePath);
            FileTypes = fileType;
            Plugin = plugin;
            Model = model;
            SerialNumber = serialNumber;
        }

        public string ConfigName { get; set; }

        public string DateOfManu { get; set; }

        public bool FileAvailable { get; set; }

        public GlobalEnumerations.FileTypes FileTypes { get; set; }

        public string Firmware { get; set; }

        public string FirmwareDisplayName { get; set; }

        public string Model { get; set; }

        public ScannerPlugInVersion Plugin { get; set; }

        public string SerialNumber { get; set; }

        public DateTime TimeStamp { get; set; }
    }
}
