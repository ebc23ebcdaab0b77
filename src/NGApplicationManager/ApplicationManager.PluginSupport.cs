/*
 * Works out which locally installed plug-in describes a connected scanner, imports plug-in
 * packages, sends imaging parameters to a scanner, and rates how well a plug-in version fits a
 * scanner configuration. GetSupportedPlugin asks pluginManager for plug-ins by model, and for
 * direct Bluetooth scanners it narrows that list through GetPluginListforDirectBTScanners. It then
 * merges the versions of the other matching plug-ins into the first one and filters them by
 * download capability. ImportPlugin screens the file name, validity and space, then hands the file
 * to pluginManager and maps its exceptions to IOReturnCodes. The compatibility checks compare
 * firmware prefixes, names, families and model lists, and the direct Bluetooth variant first
 * requires a "BTR" protocol in the scanner's own plug-in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Xml;
using System.Xml.Linq;
using System.Net.NetworkInformation;
using NGScannerCommunication;
using NGSolutionGlobals;
using NGPluginManager;
using NGStatistics;
using System.Windows.Forms;
using NGUDIParsingCodec;
using NGSynapseCodec;
using NGMDFCodec;
using Microsoft.Win32;
using NGSFDManager;
using NGDLParsingCodec;
using NGADFMachine;
using static NGSolutionGlobals.GlobalEnumerations;


namespace NGApplicationManager
{
    public partial class ApplicationManager
        : ISFDApplicationManagerHelper, IScannerDataProvider
    {
        #region Functions
        /// <summary>
        /// Function to get Supported Plugin for scanner
        /// </summary>
        /// <param name="TargetScanner"></param>
        /// <returns></returns>
        public ScannerPlugIn GetSupportedPlugin(RSMScanner TargetScanner)
        {
            // A null scanner yields a plug-in with blank names rather than null.
            if (TargetScanner == null)
                return new ScannerPlugIn("", "");

            // UpdateTopology receives the scanner by ref and may replace it, which is why
            // BluetoothState is tested again on the next check.
            if (TargetScanner.BluetoothState == BTState.HOST && rsmControl.UpdateTopology(ref TargetScanner) == RSMStatus.Success)
            {
                // A host with no secondary model gets a PartialSupport result named after its own
                // model, and the local lookup is skipped. This happens when its latest plug-in is
                // unavailable or has more than one firmware component.
                if (TargetScanner.BluetoothState == BTState.HOST && string.IsNullOrEmpty(TargetScanner.SecondaryModel) && (!TargetScanner.LatestPlugIn.IsAvailable || TargetScanner.LatestPlugIn.FirmwareComponents.Count > 1))
                    return new ScannerPlugIn(TargetScanner.Model, TargetScanner.Model) { Status = ScannerPluginStatuses.PartialSupport };
            }
            List<ScannerPlugIn> SupportedPlugInList = new List<ScannerPlugIn>();


            // With a secondary model, the lookup by both models runs first. Only if it finds
            // nothing does the next check fall back to the primary model alone.
            if (!string.IsNullOrEmpty(TargetScanner.SecondaryModel))
                SupportedPlugInList = this.pluginManager.GetLocalPluginListByModels(TargetScanner.Model, TargetScanner.SecondaryModel);

            if (SupportedPlugInList.Count == 0)
                SupportedPlugInList = this.pluginManager.GetLocalPluginListByModel(TargetScanner.Model);

            // Direct Bluetooth scanners keep only the plug-ins that advertise a "BTR"
            // communication protocol.
            if (TargetScanner.BluetoothState == BTState.DIRECT)
                SupportedPlugInList = GetPluginListforDirectBTScanners(SupportedPlugInList);

            if (SupportedPlugInList.Count > 0)
            {
                foreach (ScannerPlugIn plugInItem in SupportedPlugInList)
                {
                    // Any nonzero Bluetooth state skips the firmware-length test. Otherwise the
                    // scanner firmware and the plug-in's latest firmware must both be longer than
                    // 8 characters or both be 8 or fewer. For example, a 12-character scanner
                    // firmware with an 8-character plug-in firmware ignores that plug-in.
                    if (TargetScanner.BluetoothState != 0 || ((TargetScanner.Firmware.Length > 8
                        && plugInItem.LatestPlugIn.Firmware.Length > 8)
                        || (TargetScanner.Firmware.Length <= 8 && plugInItem.LatestPlugIn.Firmware.Length <= 8)))
                    {
                        foreach (ScannerPlugInVersion pluginVersionItem in plugInItem.ScannerPlugInVersionList.Values)
                        {
                            try
                            {
                                // Capabilities are filled for each version, including those of the
                                // first plug-in. An exception only skips that version, and the
                                // loop carries on silently.
                                pluginManager.FillCapabilities(pluginVersionItem);
                                // Versions from later plug-ins are copied into the first one
                                // unless a version with the same firmware string is already there.
                                // The first plug-in thus gathers every passing version without
                                // duplicate firmware.
                                if (plugInItem != SupportedPlugInList[0])
                                {
                                    if (SupportedPlugInList[0].ScannerPlugInVersionList.Count(pv => pv.Value.Firmware == pluginVersionItem.Firmware) > 0)
                                        continue;

                                    SupportedPlugInList[0].AddPluginVersion(pluginVersionItem);
                                }
                            }
                            catch
                            {

                            }

                        }
                    }

                }

                // Keys are collected in a separate list and removed afterwards, so the version
                // collection is not changed while its keys are being enumerated.
                List<string> removeKeyList = new List<string>();

                foreach (string keyItem in SupportedPlugInList[0].ScannerPlugInVersionList.Keys)
                {
                    // Only versions whose capability is Unknown or IncompatibleReader survive.
                    // Every other capability value is marked for removal.
                    if (SupportedPlugInList[0].ScannerPlugInVersionList[keyItem].FirmwareDownloadCapability != FirmwareDownloadCapabilities.Unknown
                        && SupportedPlugInList[0].ScannerPlugInVersionList[keyItem].FirmwareDownloadCapability != FirmwareDownloadCapabilities.IncompatibleReader)
                    {
                        removeKeyList.Add(keyItem);
                    }
                }
                foreach (string key in removeKeyList)
                {
                    SupportedPlugInList[0].ScannerPlugInVersionList.Remove(key);
                    // The download flag is cleared only once removals leave no versions. Partial
                    // removal leaves it as it was.
                    if (SupportedPlugInList[0].ScannerPlugInVersionList.Count == 0)
                        SupportedPlugInList[0].IsFirmwareDownloadSupported = false;
                }

                // The caller gets the first plug-in of the list, now carrying the merged and
                // filtered versions.
                return SupportedPlugInList[0];
            }
            else
                return new ScannerPlugIn(TargetScanner.Model, TargetScanner.Model);
        }

        /// <summary>
        /// This function checks plug-ins  list to find if the scanner Supports Direct BT_COD
        /// </summary>
        /// <param name="pluginList">All the compatible plug-ins for the scanner.</param>
        /// <returns></returns>
        private List<ScannerPlugIn> GetPluginListforDirectBTScanners(List<ScannerPlugIn> pluginList)
        {
            // The flag records whether the plug-in currently being examined supports a direct
            // Bluetooth protocol.
            bool isDirectBTScanner = false;
            List<ScannerPlugIn> removablePlugins = new List<ScannerPlugIn>();
            foreach (ScannerPlugIn item in pluginList)
            {
                // Reset for each plug-in so one plug-in's "BTR" support does not carry over to the
                // next.
                isDirectBTScanner = false;
                // A plug-in counts as direct Bluetooth if any of its versions lists a protocol
                // whose ID contains "BTR". A later version never clears the flag once it is set.
                foreach (ScannerPlugInVersion plugInVersion in item.ScannerPlugInVersionList.Values)
                {
                    try
                    {
                        pluginManager.FillCapabilities(plugInVersion);
                        foreach (Protocol commMode in plugInVersion.Capabilities[NGScannerCapabilities.communicationModes].Protocols)
                        {
                            if (commMode.ID.Contains("BTR"))
                            {
                                isDirectBTScanner = true;
                                // This break leaves only the protocol loop, so the remaining
                                // versions still get FillCapabilities called.
                                break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // A version whose capability fill or communicationModes lookup throws is
                        // skipped without changing the flag.
                        continue;
                    }
                }
                if (!isDirectBTScanner)
                    removablePlugins.Add(item);
            }
            // Removal happens in a second loop because a List cannot be modified while foreach
            // enumerates it.
            foreach (ScannerPlugIn removedPluginItem in removablePlugins)
            {
                pluginList.Remove(removedPluginItem);
            }

            // The list passed in is changed in place and returned, so the caller's list also loses
            // the removed plug-ins.
            return pluginList;
        }

        /// <summary>
        /// Function to Import Plugin - Calls Overload Function.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="PluginName"></param>
        /// <returns></returns>
        public IOReturnCodes ImportPlugin(string fileName, out string PluginName)
        {
            // This overload discards the firmware display name produced by the three-argument
            // version.
            string FirmwareName = string.Empty;

            return ImportPlugin(fileName, out PluginName, out FirmwareName);

        }

        /// <summary>
        /// Function to Import Plugin
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="PluginName"></param>
        /// <param name="FirmwareName"></param>
        /// <returns></returns>
        public IOReturnCodes ImportPlugin(string fileName, out string PluginName, out string FirmwareName)
        {
            // Both out values start empty so every early return leaves them assigned.
            PluginName = "";
            FirmwareName = "";
            IOReturnCodes Status;
            //To handle Discontinued Plugins
            if (GetDiscontinuedPlugins != null && GetDiscontinuedPlugins.Count > 0)
            {
                // Get plugin name from fileName
                string fileNameZip = Path.GetFileNameWithoutExtension(Path.GetFileName(fileName));

                // Underscores become spaces before the discontinued check, so "ABC_12.zip" is
                // compared as "ABC 12".
                if (fileNameZip != null && fileNameZip.Contains("_"))
                {
                    fileNameZip = fileNameZip.Replace("_", " ");
                }

                // Check whether the plugin is discontinued or not
                if (GetDiscontinuedPlugins.Contains(fileNameZip))
                {
                    // A discontinued match returns at once with the space-substituted name, before
                    // any file validation.
                    PluginName = fileNameZip;
                    return IOReturnCodes.DiscontinuedPlugin;
                }

            }
            // Any result other than Found from IsValidFile is returned unchanged, with PluginName
            // set to the file name including its extension.
            Status = IsValidFile(fileName, FileTypes.Plugin);
            if (Status == IOReturnCodes.Found)
            {
                // Starts empty and is filled through ref by the plug-in manager with the imported
                // plug-in's name.
                string tempPluginName = PluginName;


                try
                {
                    // Checks the application path against the file's size in bytes. Any status
                    // other than Found ends the import with that status.
                    Status = GetFileStatus(Paths.App, true, new FileInfo(fileName).Length);
                    // Find out if it is right plug-in file.
                    if (Status != IOReturnCodes.Found)
                        return Status;

                    // Only ErrorVersionCheckFailed is passed back. Any other result from the
                    // plug-in manager is treated as success, and Status becomes Found.
                    IOReturnCodes result = this.pluginManager.ImportPlugin(fileName, ref tempPluginName, GetCompatiblePluginVersions);
                    if (result == IOReturnCodes.ErrorVersionCheckFailed)
                        return result;
                    Status = IOReturnCodes.Found;

                    //Preparing output parameters to export as strings to MC8056.
                    ScannerPlugInVersion scannerPluginVersion = this.GetScannerPluginVersion(tempPluginName);
                    // The firmware name comes from looking up the imported plug-in by name. It
                    // stays blank if no version is found or the version is unavailable.
                    if (scannerPluginVersion != null && scannerPluginVersion.IsAvailable)
                        FirmwareName = scannerPluginVersion.FirmwareDisplayName;
                    else
                        FirmwareName = "";

                    // PluginName is set only after every step above succeeds. An exception leaves
                    // the naming to the catch block.
                    PluginName = tempPluginName;

                    //Refreshing Image Dictionary
                    Images.RefreshImageDictionary();

                }
                catch (Exception e)
                {
                    // After any exception the reported name is the file name with extension,
                    // unless the FirmwareFileExist case below replaces it.
                    PluginName = new FileInfo(fileName).Name; // Using with ALM-Bugfix for AOH29247

                    // IOException, any non-plug-in exception and every PluginManagerException ID
                    // except FirmwareFileExist all end as ErrorImportPlugin.
                    if (e is IOException)
                        Status = IOReturnCodes.ErrorImportPlugin;
                    else if (e is PluginManagerException)
                    {
                        PluginManagerException ex = (PluginManagerException)e;
                        switch (ex.ID)
                        {
                            case ExceptionType.PathNotFound: Status = IOReturnCodes.ErrorImportPlugin; break;
                            // For FirmwareFileExist the exception Message is used as the existing
                            // plug-in's name. It looks up the firmware display name, becomes
                            // PluginName, and the status becomes FileExist.
                            case ExceptionType.FirmwareFileExist: ScannerPlugInVersion scannerPluginVersion = this.GetScannerPluginVersion(ex.Message);
                                if (scannerPluginVersion != null && scannerPluginVersion.IsAvailable)
                                    FirmwareName = scannerPluginVersion.FirmwareDisplayName;
                                else
                                    FirmwareName = "";
                                PluginName = ex.Message;
                                Status = IOReturnCodes.FileExist; break;
                            case ExceptionType.FileCopyError: Status = IOReturnCodes.ErrorImportPlugin; break;
                            case ExceptionType.TempFileExist: Status = IOReturnCodes.ErrorImportPlugin; break;
                            case ExceptionType.FileLoadError: Status = IOReturnCodes.ErrorImportPlugin; break;
                            case ExceptionType.PackListFileExist: Status = IOReturnCodes.ErrorImportPlugin; break;
                            case ExceptionType.ConnectionIssue: Status = IOReturnCodes.ErrorImportPlugin; break;
                            case ExceptionType.ResetFailed: Status = IOReturnCodes.ErrorImportPlugin; break;
                            default: Status = IOReturnCodes.ErrorImportPlugin; break;
                        }
                    }
                    else
                        Status = IOReturnCodes.ErrorImportPlugin;
                }
            }
            else
                PluginName = new FileInfo(fileName).Name;  // Using with ALM-Bugfix for AOH29247

            return Status;
        }

        /// <summary>
        /// Function to Load Image Settings
        /// </summary>
        /// <param name="TargetScanner"></param>
        /// <param name="ScannerConfig"></param>
        /// <param name="Persistent"></param>
        /// <returns></returns>
        public RSMStatus LoadImageSettings(RSMScanner TargetScanner, Scanner ScannerConfig, bool Persistent)
        {
            // Builds an XML document rooted at attrib_list. Each imaging parameter is appended
            // beneath it in SSI 2.1 form before everything is sent in one SetAttributes call.
            XmlDocument Configuration = new XmlDocument();
            XmlElement ElemAttributeList = Configuration.CreateElement("attrib_list");
            Configuration.AppendChild(ElemAttributeList);



            // Without an IMAGING group nothing is sent to the scanner, and SuccessNoChange is
            // returned.
            if (!ScannerConfig.RawParameterGroups.ContainsKey("IMAGING")) return RSMStatus.SuccessNoChange; //CHG AOH45597 


            // Persistent is passed straight to SetAttributes, which decides whether the values are
            // stored permanently on the scanner.
            try
            {
                // ALM-Hotfix for AOH 45119
                foreach (Parameter item in ScannerConfig.RawParameterGroups["IMAGING"].Parameters)
                {
                    int paramNum = -1;
                    Int32.TryParse(item.ID, out paramNum);

                    //Out of range check.
                    if (paramNum >= 0)
                    {
                        // Append the updated Parameter/Subnode to the configuration.
                        AppendParameterToConfig(Configuration, ElemAttributeList, item, EConfigurationProtocols.ssi_21);
                    }
                }
                // End- ALM-Hotfix for AOH 45119

                return RSMControl.SetAttributes(TargetScanner, Configuration.InnerXml, Persistent);
            }
            catch (Exception)
            {
                // Any exception while building the XML or sending it is reported as ComException.
                return RSMStatus.ComException;
            }
        }

        /// <summary>
        /// Get List of plug-ins which has LS2208 scanners
        /// </summary>
        /// <returns></returns>
        public Dictionary<LS2208ScannerTypes, ScannerFamily> GetLS2208ScannerByGroup()
        {
            // Both families carry the name "LS2208" and differ only by their dictionary key. Their
            // plug-in lists are filled after they are added to the dictionary.
            Dictionary<LS2208ScannerTypes, ScannerFamily> scannerTypes = new Dictionary<LS2208ScannerTypes, ScannerFamily>();
            ScannerFamily bCode = new ScannerFamily("LS2208");
            ScannerFamily tFastCode = new ScannerFamily("LS2208");

            // Add List of plug-ins with 2 different categories
            scannerTypes.Add(LS2208ScannerTypes.TFASTCode, tFastCode);
            scannerTypes.Add(LS2208ScannerTypes.BCode, bCode);

            // The split is decided per plug-in by the length of its latest firmware string.
            List<ScannerPlugIn> plugInList = this.pluginManager.GetLocalPluginListByModel("LS2208");

            foreach (var itemScannerPlugIn in plugInList)
            {
                // More than 8 characters goes to TFASTCode, 8 or fewer to BCode. For example, a
                // 10-character firmware lands in TFASTCode.
                if (itemScannerPlugIn.LatestPlugIn.Firmware.Length > 8)
                {
                    tFastCode.ScannerPlugInList.Add(itemScannerPlugIn);
                }
                else
                {
                    bCode.ScannerPlugInList.Add(itemScannerPlugIn);
                }
            }
            return scannerTypes;
        }

        /// <summary>
        /// Check for compatibility of Plugin With Scanner
        /// </summary>
        /// <param name="scannerPluginVersion"></param>
        /// <param name="scannerObject"></param>
        /// <returns></returns>
        public ConfigurationCompatibilities PluginScannerCompatibility(ScannerPlugInVersion scannerPluginVersion, NGSolutionGlobals.Scanner scannerObject)
        {

            // An unavailable version with an 8-character firmware is CompatibleUpgradable
            // regardless of name or family when its first five characters equal those of the
            // scanner plug-in's firmware.
            if (!scannerPluginVersion.IsAvailable && scannerPluginVersion.Firmware.Length == 8 //CHG AOH46868
                && scannerPluginVersion.Firmware.Substring(0, 5) == scannerObject.Plugin.Firmware.Substring(0, 5))
            {
                return ConfigurationCompatibilities.CompatibleUpgradable;
            }


            // For the same name and family the result is Compatible when the scanner's plug-in
            // compares greater than or equal to the version. Otherwise it is CompatibleUpgradable.
            if (scannerObject.Plugin.Name == scannerPluginVersion.Name
               && scannerObject.Plugin.Family == scannerPluginVersion.Family)
            {
                return (scannerObject.Plugin >= scannerPluginVersion)
                    ? ConfigurationCompatibilities.Compatible
                    : ConfigurationCompatibilities.CompatibleUpgradable;
            }
            else
            {
                if (scannerPluginVersion.IsAvailable && scannerObject.Plugin.IsAvailable)
                {
                    // When both sides are available, sharing at least one model makes the version
                    // CompatibleUpgradable.
                    if (scannerObject.Plugin.Models
                        .Intersect(scannerPluginVersion.Models).Any() ||
                        scannerPluginVersion.Models
                        .Intersect(scannerObject.Plugin.Models).Any())
                        return ConfigurationCompatibilities.CompatibleUpgradable; //CHG AOH46868
                }
                // When the scanner has no available plug-in, the version only needs to list the
                // scanner's own model.
                if (scannerPluginVersion.IsAvailable && !scannerObject.Plugin.IsAvailable && scannerPluginVersion.Models.Contains(scannerObject.Model))
                {
                    return ConfigurationCompatibilities.CompatibleUpgradable;
                }


            }

            // Every other combination falls through to Incompatible, including a different name
            // with no shared model.
            return ConfigurationCompatibilities.Incompatible;
        }

        /// <summary>
        /// Check for Compatibility of Direct BT scanner with plugin
        /// </summary>
        /// <param name="scannerPluginVersion"></param>
        /// <param name="scannerObject"></param>
        /// <returns></returns>
        public ConfigurationCompatibilities PluginScannerCompatibilityDirectBTScanner(ScannerPlugInVersion scannerPluginVersion, NGSolutionGlobals.Scanner scannerObject)
        {
            // A scanner whose plug-in is unavailable is always Incompatible here.
            if (scannerObject.Plugin.IsAvailable)
            {
                bool isDirectBTScanner = false;
                try
                {
                    // Applies the same "BTR" protocol test as the direct Bluetooth list filter,
                    // but to the scanner's own plug-in. Any exception counts as not direct
                    // Bluetooth.
                    pluginManager.FillCapabilities(scannerObject.Plugin);
                    foreach (Protocol commMode in scannerObject.Plugin.Capabilities[NGScannerCapabilities.communicationModes].Protocols)
                    {
                        if (commMode.ID.Contains("BTR"))
                        {
                            isDirectBTScanner = true;
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                    isDirectBTScanner = false;
                }
                if (isDirectBTScanner)
                {
                    // Only after the direct Bluetooth test passes do the general name, family and
                    // model rules decide.
                    return PluginScannerCompatibility(scannerPluginVersion, scannerObject);
                }
                else
                    return ConfigurationCompatibilities.Incompatible;
            }
            else
                return ConfigurationCompatibilities.Incompatible;
        }

        /// <summary>
        /// Refresh the plugin list
        /// </summary>
        public void RefreshPluginList()
        {
            try
            {
                // Any exception from the refresh is swallowed, so callers get no sign that it
                // failed.
                this.pluginManager.RefreshLocalPluginList();
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
