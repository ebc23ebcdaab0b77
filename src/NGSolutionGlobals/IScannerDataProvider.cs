/*
 * Contract that finds a ScannerPlugInVersion from model and firmware strings; the combined form
 * adds a second model, a second firmware and a Bluetooth state given as an int.
 */
using System;

namespace NGSolutionGlobals
{
    public interface IScannerDataProvider
    {
        ScannerPlugInVersion GetScannerPluginVersion(string Model, string Firmware);

        ScannerPlugInVersion GetCombinedScannerPluginVersion(string Model, string Firmware, string CombinedFirmware, string SecondaryModel, string SecondaryFirmware, int BluetoothState);

        ScannerPlugInVersion GetLatestScannerPluginVersion(String Model, String Firmware);
    }
}
