/*
 * Matches connected or named scanners to locally installed plugins obtained from pluginManager,
 * and builds the family and plugin lists that callers show or act on. The firmware lookups first
 * try a plugin whose latest firmware starts with a prefix of the scanner firmware, then fall back
 * to the first version with a usable firmware download capability. They report failure as a
 * ScannerPlugInVersion with IsAvailable false rather than throwing. GetOfflineSMSScannerList
 * filters the result of GetOfflineScannerList, and the filtered GetOnlineScannerList rebuilds and
 * trims the unfiltered one. The private GetPlugin parses a plugin name string and grades it, using
 * IsDiscontinued and IsConfigFromDiscontinuedPlugin for names that match no installed version.
 */
namespace NGApplicationManager
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using NGScannerCommunication;
    using NGSolutionGlobals;
    using Microsoft.Win32;
    using NGPluginManager;


    /// <summary>
    /// The Application Manager class
    /// </summary>
    public partial class ApplicationManager : ISFDApplicationManagerHelper, IScannerDataProvider
    {
        #region SFD
        #region Online

        /// <summary>
        /// Returns the latest scanner plugin version for the specified model and firmware.
        /// </summary>
        /// <param name="Model">Scanner Model</param>
        /// <param name="Firmware">Scanner Firmware</param>
        /// <returns>The plugin info for the latest plugin of the specified model and firmware</returns>
        public ScannerPlugInVersion GetLatestScannerPluginVersion(String Model, String Firmware)
        {
            // Any exception, including the NullReferenceException from a null Firmware at
            // Firmware.Length, ends in the catch below and yields an unavailable version.
            try
            {
                List<ScannerPlugIn> plugins = pluginManager.GetLocalPluginListByModel(Model);

                // With no plugin for the model there is nothing to pick from, so the caller gets
                // an unavailable version.
                if (plugins.Count == 0)
                {
                    return new ScannerPlugInVersion() { IsAvailable = false };
                }

                // Firmware prefix matching only runs when there is more than one candidate plugin
                // and the firmware has more than 5 characters. A single plugin, or a short
                // firmware string, goes straight to the fallback loop below.
                if (plugins.Count > 1 && Firmware.Length > 5)
                {
                    ScannerPlugInVersion latestPlugin = null;

                    // Firmware over 10 characters is matched on its first 8 characters, otherwise
                    // on its first 5. For example, "ABCDEFGHIJK" (11 characters) gives "ABCDEFGH",
                    // and "ABCDEFG" (7 characters) gives "ABCDE".
                    String firmwareStartWith = Firmware.Length > 10 ? Firmware.Substring(0, 8) : Firmware.Substring(0, 5);

                    // Takes the first plugin, in list order, whose latest version has a Firmware
                    // or any firmware component value starting with the prefix.
                    ScannerPlugIn plugin = (from s in plugins
                                            where
                                                s.LatestPlugIn.Firmware.StartsWith(firmwareStartWith) || s.LatestPlugIn.FirmwareComponents.Values.Count(ss => ss.StartsWith(firmwareStartWith)) > 0
                                            select s).FirstOrDefault();

                    if (plugin != null)
                    {
                        latestPlugin = plugin.LatestPlugIn;

                        // A version with an entry point file gets its capabilities filled and is
                        // accepted only for PatchApply or PatchScript. Without an entry point,
                        // FillCapabilities is not called here, so the SnapIn test reads whatever
                        // capability the version already holds.
                        if (latestPlugin.FilePaths.ContainsKey(GlobalEnumerations.ScannerPluginFileTypes.EntryPoint))
                        {
                            pluginManager.FillCapabilities(latestPlugin);

                            if (latestPlugin.FirmwareDownloadCapability == GlobalEnumerations.FirmwareDownloadCapabilities.PatchApply ||
                                latestPlugin.FirmwareDownloadCapability == GlobalEnumerations.FirmwareDownloadCapabilities.PatchScript)
                            {
                                latestPlugin.IsAvailable = true;
                                return latestPlugin;
                            }
                        }
                        else if (latestPlugin.FirmwareDownloadCapability == GlobalEnumerations.FirmwareDownloadCapabilities.SnapIn)
                        {
                            latestPlugin.IsAvailable = true;
                            return latestPlugin;
                        }
                    }
                    else
                    {
                        latestPlugin = null;
                    }
                }

                // Fallback taken when prefix matching was skipped or found nothing usable. Every
                // version of every plugin is walked in order, its capabilities are filled, and the
                // first one able to PatchApply, PatchScript or SnapIn is returned. Neither
                // firmware nor entry point is checked here.
                foreach (ScannerPlugIn plugin in plugins)
                {
                    foreach (ScannerPlugInVersion pluginVersion in plugin.ScannerPlugInVersionList.Values)
                    {
                        pluginManager.FillCapabilities(pluginVersion);

                        if (pluginVersion.FirmwareDownloadCapability == GlobalEnumerations.FirmwareDownloadCapabilities.PatchApply ||
                            pluginVersion.FirmwareDownloadCapability == GlobalEnumerations.FirmwareDownloadCapabilities.PatchScript ||
                            pluginVersion.FirmwareDownloadCapability == GlobalEnumerations.FirmwareDownloadCapabilities.SnapIn)
                        {
                            pluginVersion.IsAvailable = true;
                            return pluginVersion;
                        }
                    }
                }

                // Reached only when no version of any plugin reports one of the three accepted
                // download capabilities.
                return new ScannerPlugInVersion() { IsAvailable = false };
            }
            catch (Exception)
            {
                return new ScannerPlugInVersion() { IsAvailable = false };
            }
        }

        /// <summary>
        /// Returns the latest scanner plugin version for the specified model and firmware, considering only the plugins for Direct bt scanners.
        /// </summary>
        /// <param name="Model">Scanner Model</param>
        /// <param name="Firmware">Scanner Firmware</param>
        /// <returns>The plugin info for the latest plugin of the specified model and firmware</returns>
        public ScannerPlugInVersion GetLatestScannerPluginVersionForDirectBTScanner(String Model, String Firmware)
        {
            try
            {
                List<ScannerPlugIn> plugins = pluginManager.GetLocalPluginListByModel(Model);
                // The narrowing by GetPluginListforDirectBTScanners happens before the empty
                // check. A model whose plugins are all removed by it therefore returns an
                // unavailable version.
                plugins = GetPluginListforDirectBTScanners(plugins);

                if (plugins.Count == 0)
                {
                    return new ScannerPlugInVersion() { IsAvailable = false };
                }

                // From here on the logic matches the two-argument GetLatestScannerPluginVersion:
                // the firmware prefix match comes first, then the capability fallback over the
                // narrowed list.
                if (plugins.Count > 1 && Firmware.Length > 5)
                {
                    ScannerPlugInVersion latestPlugin = null;

                    String firmwareStartWith = Firmware.Length > 10 ? Firmware.Substring(0, 8) : Firmware.Substring(0, 5);

                    ScannerPlugIn plugin = (from s in plugins
                                            where
                                                s.LatestPlugIn.Firmware.StartsWith(firmwareStartWith) || s.LatestPlugIn.FirmwareComponents.Values.Count(ss => ss.StartsWith(firmwareStartWith)) > 0
                                            select s).FirstOrDefault();

                    if (plugin != null)
                    {
                        latestPlugin = plugin.LatestPlugIn;

                        if (latestPlugin.FilePaths.ContainsKey(GlobalEnumerations.ScannerPluginFileTypes.EntryPoint))
                        {
                            pluginManager.FillCapabilities(latestPlugin);

                            if (latestPlugin.FirmwareDownloadCapability == GlobalEnumerations.FirmwareDownloadCapabilities.PatchApply ||
                                latestPlugin.FirmwareDownloadCapability == GlobalEnumerations.FirmwareDownloadCapabilities.PatchScript)
                            {
                                latestPlugin.IsAvailable = true;
                                return latestPlugin;
                            }
                        }
                        else if (latestPlugin.FirmwareDownloadCapability == GlobalEnumerations.FirmwareDownloadCapabilities.SnapIn)
                        {
                            latestPlugin.IsAvailable = true;
                            return latestPlugin;
                        }
                    }
                    else
                    {
                        latestPlugin = null;
                    }
                }

                // The fallback walks only the narrowed list. It returns the first version with
                // PatchApply, PatchScript or SnapIn capability, without checking firmware or entry
                // point.
                foreach (ScannerPlugIn plugin in plugins)
                {
                    foreach (ScannerPlugInVersion pluginVersion in plugin.ScannerPlugInVersionList.Values)
                    {
                        pluginManager.FillCapabilities(pluginVersion);

                        if (pluginVersion.FirmwareDownloadCapability == GlobalEnumerations.FirmwareDownloadCapabilities.PatchApply ||
                            pluginVersion.FirmwareDownloadCapability == GlobalEnumerations.FirmwareDownloadCapabilities.PatchScript ||
                            pluginVersion.FirmwareDownloadCapability == GlobalEnumerations.FirmwareDownloadCapabilities.SnapIn)
                        {
                            pluginVersion.IsAvailable = true;
                            return pluginVersion;
                        }
                    }
                }

                return new ScannerPlugInVersion() { IsAvailable = false };
            }
            catch (Exception)
            {
                return new ScannerPlugInVersion() { IsAvailable = false };
            }
        }

        /// <summary>
        /// Variant that, in the prefix branch, also requires the latest version's trimmed Name to
        /// equal the trimmed PluginType. It accepts only PatchApply or PatchScript on versions with
        /// an entry point file, so SnapIn-only versions are never returned. A null PluginType
        /// throws inside the query when that branch runs and is caught below.
        /// </summary>
        public ScannerPlugInVersion GetLatestScannerPluginVersion(String Model, String Firmware, String PluginType)
        {
            try
            {
                ScannerPlugInVersion latestPlugin = null;

                List<ScannerPlugIn> plugins = pluginManager.GetLocalPluginListByModel(Model);

                if (plugins.Count == 0)
                {
                    return new ScannerPlugInVersion() { IsAvailable = false };
                }

                // Same gate as the other overload: more than one plugin and firmware longer than 5
                // characters, with an 8- or 5-character prefix.
                if (plugins.Count > 1 && Firmware.Length > 5)
                {
                    String firmwareStartWith = Firmware.Length > 10 ? Firmware.Substring(0, 8) : Firmware.Substring(0, 5);

                    latestPlugin = (from s in plugins
                                    where
                                        (s.LatestPlugIn.Firmware.StartsWith(firmwareStartWith) || s.LatestPlugIn.FirmwareComponents.Values.Count(ss => ss.StartsWith(firmwareStartWith)) > 0) && s.LatestPlugIn.Name.Trim() == PluginType.Trim()
                                    select s.LatestPlugIn).FirstOrDefault();

                    // A null result from FirstOrDefault, or a match without an entry point file,
                    // drops through to the fallback loop.
                    if (latestPlugin != null && latestPlugin.FilePaths.ContainsKey(GlobalEnumerations.ScannerPluginFileTypes.EntryPoint))
                    {
                        pluginManager.FillCapabilities(latestPlugin);
                        if (latestPlugin.FirmwareDownloadCapability == GlobalEnumerations.FirmwareDownloadCapabilities.PatchApply || latestPlugin.FirmwareDownloadCapability == GlobalEnumerations.FirmwareDownloadCapabilities.PatchScript)
                        {
                            latestPlugin.IsAvailable = true;
                            return latestPlugin;
                        }
                    }
                }

                // The fallback ignores both PluginType and firmware. It returns the first version,
                // across all plugins for the model, that has an entry point file and PatchApply or
                // PatchScript capability after FillCapabilities.
                foreach (ScannerPlugIn p in plugins)
                {
                    foreach (ScannerPlugInVersion v in p.ScannerPlugInVersionList.Values)
                    {
                        if (v.FilePaths.ContainsKey(GlobalEnumerations.ScannerPluginFileTypes.EntryPoint))
                        {
                            pluginManager.FillCapabilities(v);
                            if (v.FirmwareDownloadCapability == GlobalEnumerations.FirmwareDownloadCapabilities.PatchApply || v.FirmwareDownloadCapability == GlobalEnumerations.FirmwareDownloadCapabilities.PatchScript)
                            {
                                v.IsAvailable = true;
                                return v;
                            }
                        }
                    }
                }

                return new ScannerPlugInVersion() { IsAvailable = false };
            }
            catch (Exception)
            {
                return new ScannerPlugInVersion() { IsAvailable = false };
            }
        }
        /// <summary>
        /// Returns the list of scanner filters
        /// </summary>
        /// <returns>List of scanner filters</returns>
        public Dictionary<String, NGSolutionGlobals.ScannerFamily> GetOfflineSMSScannerList()
        {
            // The three settings give the registry key path, the registry value name, and the
            // comma-separated family names hidden unless the registry flag is set.
            string smsnLocation = Resources.GetSettingNode("/appconfig/settings/scanners/registry-location");
            string smsnValueName = Resources.GetSettingNode("/appconfig/settings/scanners/show-non-enterprise-scanner-families-sms-registry-key");
            string nonEnterpriseScannerFamilies = Resources.GetSettingNode("/appconfig/settings/scanners/non-enterprise-scanner-families");
            bool showNonEnterpriseScanners = false;

            // Registry.GetValue returns null when the key itself does not exist, so an absent key
            // keeps non-enterprise families hidden. When the key exists but the value name does
            // not, the default is returned instead.
            if (Registry.GetValue(smsnLocation, smsnValueName, "0.0.0.0") == null)
            {
                showNonEnterpriseScanners = false;
            }
            else
            {
                // Only a value whose string form is exactly "1" shows non-enterprise families. A
                // missing value falls back to "0" and leaves them hidden.
                if (Registry.GetValue(smsnLocation, smsnValueName, "0").ToString() == "1")
                {
                    showNonEnterpriseScanners = true;
                }
            }
            string[] NonEnterpriseScannerFamilies;
            // The full offline list is built first, so any failure in the filtering below still
            // returns it unfiltered.
            Dictionary<String, NGSolutionGlobals.ScannerFamily> SMSScannerFamilies = GetOfflineScannerList();
            try
            {
                // A value such as "A, B" becomes ["A", "B"] after trimming. A value with no comma
                // becomes a single trimmed entry, and a null setting throws here and is swallowed
                // by the catch.
                if (nonEnterpriseScannerFamilies.Contains(","))
                {
                    NonEnterpriseScannerFamilies = nonEnterpriseScannerFamilies.Split(',').Select(s => s.Trim()).ToArray();
                }
                else
                {
                    NonEnterpriseScannerFamilies = new string[1] { nonEnterpriseScannerFamilies.Trim() };
                }
                // Keys to drop are collected first and removed in a second loop, because removing
                // entries from a Dictionary while enumerating its Keys throws
                // InvalidOperationException.
                List<string> scannerFamilies = new List<string>();
                foreach (String family in SMSScannerFamilies.Keys)
                {
                    // Matching uses the family's Name, case-insensitively under the current
                    // culture. When non-enterprise families are shown, nothing is collected.
                    if (!showNonEnterpriseScanners && NonEnterpriseScannerFamilies.Contains(SMSScannerFamilies[family].Name, StringComparer.CurrentCultureIgnoreCase))
                    {
                        scannerFamilies.Add(family);
                    }
                }
                foreach (string Family in scannerFamilies)
                {
                    SMSScannerFamilies.Remove(Family);
                }
            }
            catch (Exception)
            {

            }

            // Returns the filtered dictionary. It is returned unfiltered if an exception occurred
            // before the removal loop.
            return SMSScannerFamilies;
        }

        public List<ScannerFamily> GetScannerFamilyList()
        {
            // Returns only the ScannerFamily values of the offline dictionary, without the name
            // keys.
            return GetOfflineScannerList().Values.ToList();
        }

        /// <summary>
        /// Returns the list of Recently Used scanner filters
        /// </summary>
        /// <returns>List of scanner filters</returns>
        public List<ScannerFamily> GetRecentScannerFamilyList()
        {
            // Delegates to pluginManager; the list and its order come from there.
            return pluginManager.GetRecentlyUsedScannerFamilies();
        }

        /// <summary>
        /// Updates the Recent Used Scanner Family List.
        /// </summary>
        /// <param name="scannerFamily">Selected Scanner Family</param>
        public void UpdateRecentlyUsedScannerFamilyList(string scannerFamily)
        {
            // Delegates to pluginManager, which holds the recently used family list.
            pluginManager.UpdateRecentlyUsedScannerFamilyList(scannerFamily);
        }
        #endregion

        #region Offline

        /// <summary>
        /// Retrieve the offline scanner list. The fetched scanner families are stored in a dictionary<br />
        /// where the key is the family name and the value is the family itself.
        /// </summary>
        /// <returns></returns>
        public Dictionary<String, NGSolutionGlobals.ScannerFamily> GetOfflineScannerList()
        {
            List<ScannerFamily> LocalPluginListByFamilyEx = pluginManager.GetLocalPluginList();

            // SingleOrDefault throws InvalidOperationException if more than one family is named
            // Family_DS1001. Nothing in this method catches it, so it reaches the caller.
            var DS1001Families = LocalPluginListByFamilyEx.Where(o => o.Name == Family_DS1001).SingleOrDefault();
            if (DS1001Families != null)
            {
                // The other families are sorted by Name and the Family_DS1001 family is appended
                // last. For example, families "X", "A" and Family_DS1001 come out as A, X, then
                // Family_DS1001.
                LocalPluginListByFamilyEx = LocalPluginListByFamilyEx.Where(o => o.Name != Family_DS1001).OrderBy(o => o.Name).ToList();
                LocalPluginListByFamilyEx.Add(DS1001Families);
            }
            else
            {
                LocalPluginListByFamilyEx = LocalPluginListByFamilyEx.OrderBy(o => o.Name).ToList();
            }

            Dictionary<String, NGSolutionGlobals.ScannerFamily> ScannerList = new Dictionary<string, ScannerFamily>();

            foreach (NGSolutionGlobals.ScannerFamily LocalPluginFamilyEx in LocalPluginListByFamilyEx)
            {
                // Keys are family names. Dictionary.Add throws ArgumentException if two families
                // share a Name, and nothing here catches it.
                ScannerList.Add(LocalPluginFamilyEx.Name, LocalPluginFamilyEx);
                foreach (ScannerPlugIn plugin in LocalPluginFamilyEx.ScannerPlugInList)
                {
                    foreach (ScannerPlugInVersion pluginVersion in plugin.ScannerPlugInVersionList.Values)
                    {
                        plugin.AddPluginVersion(pluginVersion);
                    }
                }
            }
            return ScannerList;
        }
        #endregion
        #endregion

        #region SMS

        /// <summary>
        /// Gets a Dictionary of Scanner List
        /// </summary>
        /// <returns></returns>
        public Dictionary<String, ScannerPlugIn> GetOnlineScannerList()
        {
            // Scanners reported by RSMControl. If that call throws, an empty list is used, and the
            // method then returns an empty dictionary instead of failing.
            List<RSMScanner> ScannerList;

            // Maps a plugin name to the [primary model, secondary model] pair of the first
            // connected scanner that had a secondary model. The second pass uses it to query
            // pluginManager with both models.
            Dictionary<string, List<string>> pluginModels = new Dictionary<string, List<string>>();
            try
            {
                ScannerList = RSMControl.GetLocalScanners();
            }
            catch (Exception)
            {
                ScannerList = new List<RSMScanner>();
            }


            Dictionary<String, ScannerPlugIn> ConnectedScannerList = new Dictionary<string, ScannerPlugIn>();

            foreach (RSMScanner scanner in ScannerList)
            {
                // Scanners whose BluetoothState equals 3 are skipped entirely and do not appear in
                // the result.
                if (scanner.BluetoothState == 3)
                {
                    continue;
                }

                // A scanner whose own plugin is not available borrows its Name, Family, Models and
                // Type from a locally installed plugin, so it can still be grouped and shown.
                if (!scanner.PlugIn.IsAvailable)
                {
                    List<ScannerPlugIn> compatiblePlugIn = new List<ScannerPlugIn>();
                    // With a secondary model, both models are queried first. The primary model
                    // alone is tried only when that returns nothing.
                    if (!String.IsNullOrEmpty(scanner.SecondaryModel))
                    {
                        compatiblePlugIn = pluginManager.GetLocalPluginListByModels(scanner.Model, scanner.SecondaryModel);
                    }

                    if (compatiblePlugIn.Count == 0)
                    {
                        compatiblePlugIn = pluginManager.GetLocalPluginListByModel(scanner.Model);
                    }

                    if (compatiblePlugIn.Count > 0)
                    {
                        try
                        {
                            bool isFoundMatchingSMNFirmware = false;
                            // The first local plugin whose latest firmware compares against the
                            // scanner firmware with any result other than Error wins. RSMVersion
                            // is set to 2 for an RSM2 scanner and to 1 otherwise.
                            foreach (ScannerPlugIn plugIn in compatiblePlugIn)
                            {
                                if (CompareFirmware(scanner.Firmware, plugIn.LatestPlugIn.Firmware) != GlobalEnumerations.FirmwareCompareReturnCodes.Error)
                                {
                                    scanner.PlugIn.Name = plugIn.LatestPlugIn.Name;
                                    scanner.PlugIn.Family = plugIn.LatestPlugIn.Family;
                                    scanner.PlugIn.Models = plugIn.LatestPlugIn.Models;
                                    scanner.PlugIn.Type = plugIn.LatestPlugIn.Type;
                                    scanner.PlugIn.RSMVersion = (scanner.IsRSM2) ? 2 : 1;
                                    isFoundMatchingSMNFirmware = true;
                                    break;
                                }
                            }
                            // No comparable firmware was found, so the first compatible plugin
                            // supplies the identity fields.
                            if (isFoundMatchingSMNFirmware == false)
                            {
                                scanner.PlugIn.Name = compatiblePlugIn[0].LatestPlugIn.Name;
                                scanner.PlugIn.Family = compatiblePlugIn[0].LatestPlugIn.Family;
                                scanner.PlugIn.Models = compatiblePlugIn[0].LatestPlugIn.Models;
                                scanner.PlugIn.Type = compatiblePlugIn[0].LatestPlugIn.Type;
                                scanner.PlugIn.RSMVersion = (scanner.IsRSM2) ? 2 : 1;
                            }
                        }
                        catch (Exception)
                        {
                            // A failure during comparison or copying falls back to the first
                            // compatible plugin, exactly like the no-match case.
                            scanner.PlugIn.Name = compatiblePlugIn[0].LatestPlugIn.Name;
                            scanner.PlugIn.Family = compatiblePlugIn[0].LatestPlugIn.Family;
                            scanner.PlugIn.Models = compatiblePlugIn[0].LatestPlugIn.Models;
                            scanner.PlugIn.Type = compatiblePlugIn[0].LatestPlugIn.Type;
                            scanner.PlugIn.RSMVersion = (scanner.IsRSM2) ? 2 : 1;
                        }
                    }
                }

                // Every scanner that was not skipped is marked connected, with its plugin's
                // firmware and its own model recorded as the connected scanner's values.
                scanner.PlugIn.IsConnected = true;
                scanner.PlugIn.ConnectedScannerFirmware = scanner.PlugIn.Firmware;
                scanner.PlugIn.ConnectedScannerModel = scanner.Model;
                // Scanners are grouped by PluginName. A group is created from the Family and Name
                // of the first scanner with that name, and each scanner's version is then added to
                // its group.
                if (!ConnectedScannerList.ContainsKey(scanner.PlugIn.PluginName))
                {
                    ConnectedScannerList.Add(scanner.PlugIn.PluginName, new ScannerPlugIn(scanner.PlugIn.Family, scanner.PlugIn.Name));
                }

                ConnectedScannerList[scanner.PlugIn.PluginName].AddPluginVersion(scanner.PlugIn);
                if (!String.IsNullOrEmpty(scanner.SecondaryModel))
                {
                    // Only the first model pair seen for a plugin name is kept. Later scanners
                    // with the same plugin name but different models do not replace it.
                    if (!pluginModels.ContainsKey(scanner.PlugIn.PluginName))
                    {
                        pluginModels.Add(scanner.PlugIn.PluginName, new List<string> { scanner.Model, scanner.SecondaryModel });
                    }
                }
            }

            foreach (ScannerPlugIn plugin in ConnectedScannerList.Values)
            {
                // Second pass, only for groups whose latest version is not available as an
                // installed plugin: look for a compatible local plugin to offer in its place.
                if (plugin.ScannerPlugInVersionList.Count >= 1 && !plugin.LatestPlugIn.IsAvailable)
                {
                    List<ScannerPlugIn> ScannerPlugins = new List<ScannerPlugIn>();
                    // For a multi-model plugin, the recorded scanner model pair is queried if one
                    // exists for this plugin name. Otherwise the first and last entries of Models
                    // are used. Single-model plugins skip this and use the lookup below.
                    if (plugin.LatestPlugIn.Models.Count > 1)
                    {
                        if (pluginModels.Count > 0)
                        {
                            if (pluginModels.ContainsKey(plugin.LatestPlugIn.PluginName))
                            {
                                ScannerPlugins = pluginManager.GetLocalPluginListByModels(pluginModels[plugin.LatestPlugIn.PluginName][0], pluginModels[plugin.LatestPlugIn.PluginName][1]);
                            }
                            else
                            {
                                ScannerPlugins = pluginManager.GetLocalPluginListByModels(plugin.LatestPlugIn.Models[0], plugin.LatestPlugIn.Models[plugin.LatestPlugIn.Models.Count - 1]);
                            }
                        }
                        else
                        {
                            ScannerPlugins = pluginManager.GetLocalPluginListByModels(plugin.LatestPlugIn.Models[0], plugin.LatestPlugIn.Models[plugin.LatestPlugIn.Models.Count - 1]);
                        }
                    }
                    // Falls back to the first model alone when the paired query returned nothing
                    // or was not made.
                    if (ScannerPlugins.Count == 0)
                    {
                        ScannerPlugins = pluginManager.GetLocalPluginListByModel(plugin.LatestPlugIn.Models[0]);
                    }

                    if (ScannerPlugins.Count > 0)
                    {
                        // The latest version of the first plugin found becomes the compatible
                        // candidate, and the group records a state describing how it relates to
                        // the connected scanner.
                        plugin.CompatiblePluginVersion = ScannerPlugins[0].LatestPlugIn;
                        if (!plugin.CompatiblePluginVersion.FilePaths.ContainsKey(GlobalEnumerations.ScannerPluginFileTypes.EntryPoint))
                        {
                            // A candidate without an entry point file gets the NoFirmwareFile
                            // state and is not added to the group.
                            plugin.CompatiblePluginVersionState = GlobalEnumerations.CompatiblePluginVersionStates.NoFirmwareFile;
                        }
                        else
                        {
                            // CompareFirmware takes the candidate firmware as source and the
                            // connected scanner firmware as target. SrcNewer or FirmwareIdentical
                            // lead to a SameFirmware state, and any other result, Error included,
                            // leads to a DifferentFirmware state. For example, identical firmware
                            // with RSMVersion 2 on the candidate and 1 on the scanner gives
                            // SameFirmware_DifferentRSM.
                            if (CompareFirmware(plugin.CompatiblePluginVersion.Firmware, plugin.LatestPlugIn.Firmware) == GlobalEnumerations.FirmwareCompareReturnCodes.SrcNewer
                                || CompareFirmware(plugin.CompatiblePluginVersion.Firmware, plugin.LatestPlugIn.Firmware) == GlobalEnumerations.FirmwareCompareReturnCodes.FirmwareIdentical)
                            {
                                if (plugin.CompatiblePluginVersion.RSMVersion != plugin.LatestPlugIn.RSMVersion)
                                {
                                    plugin.CompatiblePluginVersionState = GlobalEnumerations.CompatiblePluginVersionStates.SameFirmware_DifferentRSM;
                                }
                                else
                                {
                                    plugin.CompatiblePluginVersionState = GlobalEnumerations.CompatiblePluginVersionStates.SameFirmware_SameRSM;
                                }
                            }
                            else
                            {
                                if (plugin.CompatiblePluginVersion.RSMVersion != plugin.LatestPlugIn.RSMVersion)
                                {
                                    plugin.CompatiblePluginVersionState = GlobalEnumerations.CompatiblePluginVersionStates.DifferentFirmware_DifferentRSM;
                                }
                                else
                                {
                                    plugin.CompatiblePluginVersionState = GlobalEnumerations.CompatiblePluginVersionStates.DifferentFirmware_SameRSM;
                                }
                            }

                            // Every state except DifferentFirmware_DifferentRSM causes the
                            // candidate to be flagged IsLatest. It is then stamped with the state
                            // and with the connected scanner's firmware and model, and added to
                            // the group as an offered version.
                            if (plugin.CompatiblePluginVersionState == GlobalEnumerations.CompatiblePluginVersionStates.SameFirmware_SameRSM ||
                                plugin.CompatiblePluginVersionState == GlobalEnumerations.CompatiblePluginVersionStates.SameFirmware_DifferentRSM ||
                                plugin.CompatiblePluginVersionState == GlobalEnumerations.CompatiblePluginVersionStates.DifferentFirmware_SameRSM)
                            {
                                plugin.CompatiblePluginVersion.IsLatest = true;
                                plugin.CompatiblePluginVersion.CompatiblePluginState = plugin.CompatiblePluginVersionState;
                                plugin.CompatiblePluginVersion.ConnectedScannerFirmware = plugin.LatestPlugIn.Firmware;
                                plugin.CompatiblePluginVersion.ConnectedScannerModel = plugin.LatestPlugIn.ConnectedScannerModel;
                                plugin.AddPluginVersion(plugin.CompatiblePluginVersion);
                            }
                        }
                    }
                }
            }

            return ConnectedScannerList;
        }

        /// <summary>
        /// Gets a Dictionary of Scanner List
        /// </summary>
        /// <returns></returns>
        public Dictionary<String, ScannerPlugIn> GetOnlineScannerList(ScannerPlugInVersion filterScannerPluginVersion)
        {
            // Calls the unfiltered overload, so the connected scanners are queried again on every
            // call.
            Dictionary<string, ScannerPlugIn> AllScannerList = GetOnlineScannerList();
            List<string> PluginsToRemove = new List<string>();
            foreach (var pluginName in AllScannerList.Keys)
            {
                // Keeps only groups whose latest version has the same PluginName as the filter.
                // Keys are collected first because removing entries while enumerating Keys would
                // throw.
                if (AllScannerList[pluginName].LatestPlugIn.PluginName != filterScannerPluginVersion.PluginName)
                {
                    PluginsToRemove.Add(pluginName);
                }
            }
            foreach (string removePlugin in PluginsToRemove)
            {
                AllScannerList.Remove(removePlugin);
            }
            return AllScannerList;
        }

        /// <summary>
        /// Get the plugin for a given scanner Model and firmware
        /// </summary>
        ///
        /// <param name="ScannerModel">
        /// Scanner Model
        /// </param>
        /// 
        /// <returns>
        /// Scanner Plugin
        /// </returns>
        public ScannerPlugIn GetPlugin(String ScannerModel, String firmware)
        {
            // The model is trimmed for the lookup, but the untrimmed value is used for the
            // placeholder plugin returned when nothing is found.
            List<ScannerPlugIn> SearchingPlugins = pluginManager.GetLocalPluginListByModel(ScannerModel.Trim());

            if (SearchingPlugins.Count > 0)
            {
                foreach (ScannerPlugIn Plugin in SearchingPlugins)
                {
                    foreach (ScannerPlugInVersion version in Plugin.ScannerPlugInVersionList.Values)
                    {
                        try
                        {
                            // Firmware is compared case-insensitively via ToUpper. An exception
                            // for one version, such as a null Firmware, is swallowed and the
                            // search continues.
                            if (version.Firmware.ToUpper() == firmware.ToUpper())
                                return Plugin;
                        }
                        catch { };
                    }
                }

                // No version matched the firmware, so the first plugin for the model is returned.
                return SearchingPlugins[0];
            }
            else
            {
                // The placeholder passes the model as both constructor arguments, so callers
                // always receive a non-null ScannerPlugIn.
                return new ScannerPlugIn(ScannerModel, ScannerModel);
            }
        }

        /// <summary>
        /// Returns the first plugin for the trimmed model, with capabilities filled for every
        /// version. Versions of every other plugin for that model are merged into that first
        /// plugin.
        /// </summary>
        public ScannerPlugIn GetPlugin(String ScannerModel)
        {
            List<ScannerPlugIn> SearchingPlugins = pluginManager.GetLocalPluginListByModel(ScannerModel.Trim());

            if (SearchingPlugins.Count > 0)
            {
                foreach (ScannerPlugIn Plugin in SearchingPlugins)
                {
                    foreach (ScannerPlugInVersion version in Plugin.ScannerPlugInVersionList.Values)
                    {
                        try
                        {
                            // Exceptions from FillCapabilities or AddPluginVersion are swallowed
                            // per version, so one failing version does not stop the merge.
                            pluginManager.FillCapabilities(version);
                            if (Plugin != SearchingPlugins[0])
                            {
                                SearchingPlugins[0].AddPluginVersion(version);
                            }
                        }
                        catch { };
                    }
                }

                return SearchingPlugins[0];
            }
            else
            {
                return new ScannerPlugIn(ScannerModel, ScannerModel);
            }
        }

        /// <summary>
        /// Get the list of plugins for a given scanner Model
        /// </summary>
        ///
        /// <param name="ScannerModel">
        /// Scanner Model
        /// </param>
        /// 
        /// <returns>
        /// A list of ScannerPlugIn instances (see <see cref="ScannerPlugIn" />) or an empty List.
        /// </returns>
        public List<ScannerPlugIn> GetPluginList(String ScannerModel)
        {
            // Returns the list exactly as pluginManager produces it for the trimmed model, which
            // is an empty list when no plugin matches.
            return pluginManager.GetLocalPluginListByModel(ScannerModel.Trim());
        }

        /// <summary>
        /// Grades a plugin name of the form model-name-revision against the installed versions. The
        /// out parameter receives the best matching version, or an unavailable one. Any parsing or
        /// lookup exception returns NotExists with an empty Family.
        /// </summary>
        private GlobalEnumerations.PluginStates GetPlugin(String pluginName, out ScannerPlugInVersion Plugin)
        {
            int i = 0;
            bool iscombinedPluginsFound = false;
            Plugin = new ScannerPlugInVersion();

            try
            {
                // A name without any '-' cannot contain a model prefix and is reported as
                // NotExists.
                if (pluginName.IndexOf('-') == -1)
                {
                    Plugin.IsAvailable = false;
                    Plugin.Family = "";
                    return GlobalEnumerations.PluginStates.NotExists;
                }

                // The model is the text before the first '-'.
                String Model = pluginName.Substring(0, pluginName.IndexOf('-'));
                List<ScannerPlugIn> SearchingPlugins = pluginManager.GetLocalPluginListByModel(Model);
                // The name runs from after the first '-' up to, but not including, the last six
                // characters. For "ABC-Config-12345" the model is "ABC", the name is "Config" and
                // the revision is "12345". A string too short for this throws and is caught below
                // as NotExists.
                String name = pluginName.Substring(Model.Length + 1, pluginName.Length - 7 - Model.Length);
                String revision = pluginName.Substring(pluginName.LastIndexOf('-') + 1);
                bool isfoundPlugin;
                foreach (ScannerPlugIn plugin in SearchingPlugins)
                {
                    foreach (ScannerPlugInVersion version in plugin.ScannerPlugInVersionList.Values)
                    {
                        // Reset for each version, because the word match below clears it when any
                        // word is missing.
                        isfoundPlugin = true;
                        if (version.Name == name)
                        {
                            // A version qualifies only when both its Name and its Family equal the
                            // parsed name and model.
                            if (version.Family == Model)
                            {
                                // An exact FullNameEx match is returned at once as Compatible.
                                // Otherwise the version with the greatest Revision under
                                // String.Compare is kept.
                                if (pluginName == version.FullNameEx)
                                {
                                    Plugin = version;
                                    return GlobalEnumerations.PluginStates.Compatible;
                                }
                                else if (String.Compare(Plugin.Revision, version.Revision) < 0)
                                {
                                    Plugin = version;
                                }
                            }
                        }
                        else if (IsConfigFromDiscontinuedPlugin(pluginName) && name.Contains(" "))//The pluginName is coming from a discontinued plugin, and also has a space 
                        {
                            // For discontinued names containing spaces, a version matches when its
                            // Name contains every space-separated word of the parsed name and its
                            // Family equals the model.
                            char[] splitString = new char[] { ' ' };
                            var subPluginNames = name.Split(splitString[0]);
                            if (subPluginNames.Length > 0)
                            {
                                foreach (var subPluginName in subPluginNames)
                                {
                                    if (!version.Name.Contains(subPluginName))
                                    {
                                        isfoundPlugin = false;
                                    }
                                }

                                if (isfoundPlugin && version.Family == Model)
                                {
                                    // The first combined match is taken outright, since i is still
                                    // 0. Later combined matches replace it only when their
                                    // Revision compares greater.
                                    iscombinedPluginsFound = true;
                                    if (i == 0)
                                        Plugin = version;
                                    else if (String.Compare(Plugin.Revision, version.Revision) < 0)
                                        Plugin = version;
                                    i++;
                                }
                            }
                        }
                    }
                }

                // An unavailable result goes to the discontinued check. A combined match is always
                // Upgradeable. Otherwise the parsed revision is compared with the chosen one, so
                // "12345" against "12346" gives Upgradeable, and an equal or greater parsed
                // revision gives UpToDate.
                if (!Plugin.IsAvailable)
                    return IsDiscontinued(pluginName);
                else if (iscombinedPluginsFound)
                    return GlobalEnumerations.PluginStates.Upgradeable;
                else if (String.Compare(revision, Plugin.Revision) < 0)
                    return GlobalEnumerations.PluginStates.Upgradeable;
                else
                    return GlobalEnumerations.PluginStates.UpToDate;
            }
            catch (Exception)
            {
                // A fresh unavailable version replaces anything assigned before the exception, so
                // callers never receive a partially chosen match.
                Plugin = new ScannerPlugInVersion();
                Plugin.IsAvailable = false;
                Plugin.Family = "";
                return GlobalEnumerations.PluginStates.NotExists;
            }
        }

        private GlobalEnumerations.PluginStates IsDiscontinued(String pluginName)
        {
            // DiscontinuedSubsequently requires the name to be in GetDiscontinuedPlugins and to
            // contain "STB3678". Every other name, including one not in the list at all, is
            // reported as Discontinued.
            if (GetDiscontinuedPlugins != null
                && GetDiscontinuedPlugins.Count > 0
                && GetDiscontinuedPlugins.Contains(pluginName)
                && pluginName.Contains("STB3678"))
            {
                return GlobalEnumerations.PluginStates.DiscontinuedSubsequently;
            }
            else
            {
                return GlobalEnumerations.PluginStates.Discontinued;
            }
        }

        private bool IsConfigFromDiscontinuedPlugin(string pluginName)
        {
            // True only when GetDiscontinuedPlugins is non-null, non-empty and contains this exact
            // plugin name. A null or empty list gives false.
            if (GetDiscontinuedPlugins != null && GetDiscontinuedPlugins.Count > 0 && GetDiscontinuedPlugins.Contains(pluginName))
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
