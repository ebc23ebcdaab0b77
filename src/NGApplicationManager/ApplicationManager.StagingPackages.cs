/*
 * Loads, saves and emails staging packages and bridges scanner cable settings to and from a
 * synapse buffer. Loading a package resolves each rule's plugin, importing it from the rule's
 * plugin file when it is missing or outdated. Saving captures the current settings of connected
 * scanners for rules that use no configuration file, then hands the package and those saved paths
 * to sfdManager. Load and save also refresh the recent-file list, labelling each entry Multiple,
 * Undefined or by plugin family. A read-only Scanner tree shows a package's rules as numbered
 * device groups. Plugin-manager file-corruption events are relayed only between
 * InitPluginConfigListerners and ReleasePluginConfigListeners.
 */
namespace NGApplicationManager
{
    using NGSolutionGlobals;
    using NGVendor;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Collections;
    using NGApplicationManager.Properties;

    public partial class ApplicationManager : ISFDApplicationManagerHelper, IScannerDataProvider
    {
        #region ISFDApplicationManager Members

        /// <summary>
        /// a staging file contains basic info, not a complete sdf file. and the rule will have either file path
        /// or plugin figured out - meaning that the file is not contain revision or the path is invalid/corrupted
        /// we have to added the plugin automatically.
        /// </summary>
        public SMSPackage GetSFDPackage(string Filepath, bool UpdateRecentFileList)
        {
            string importedPluginName;
            // sfdManager parses the file first, and any status other than NO_ERROR goes back to
            // the caller unchanged, before any plugin lookup or import.
            SMSPackage returnPackage = sfdManager.GetSDFPackage(Filepath);
            if (returnPackage.Status != GlobalEnumerations.SMSPackageStates.NO_ERROR)
                return returnPackage;

            //Figure out the plugin - as the staging does not have the plugin name:
            foreach (SMSRule rule in returnPackage.Rules)
            {
                ScannerPlugInVersion tmpPlugin;
                // GetPlugin looks up the installed plugin by the rule's full name; the returned
                // state decides whether the rule's plugin file is imported, the load is aborted,
                // or the lookup result is kept as is.
                GlobalEnumerations.PluginStates tmpPluginState = GetPlugin(rule.PluginFullname, out tmpPlugin);
                // NotInstalled, NotReleased and UpdateAvailable all lead to an import attempt.
                // Discontinued aborts the load, and any other state keeps the plugin found by the
                // lookup.
                if (tmpPluginState == GlobalEnumerations.PluginStates.NotInstalled ||
                    tmpPluginState == GlobalEnumerations.PluginStates.NotReleased ||
                    tmpPluginState == GlobalEnumerations.PluginStates.UpdateAvailable)
                {
                    // The empty catch discards any exception from the file check or the import, so
                    // the loop continues with whatever the last GetPlugin call produced; the
                    // Invalid-type check below then decides whether the rule can be used.
                    try
                    {
                        if (File.Exists(rule.PluginFilename))
                        {
                            NGSolutionGlobals.GlobalEnumerations.IOReturnCodes retcode =
                                this.ImportPlugin(rule.PluginFilename, out importedPluginName);
                            // The plugin is looked up again so tmpPlugin and its state describe
                            // the newly imported plugin rather than the result from before the
                            // import.
                            tmpPluginState = GetPlugin(rule.PluginFullname, out tmpPlugin);
                            // A discontinued import stops the whole load and records the rule's
                            // plugin full name in PkgDiscontinuedPlugin, so the caller can tell
                            // which plugin caused it.
                            if (retcode == GlobalEnumerations.IOReturnCodes.PluginDiscontinued)
                            {
                                returnPackage.Status = GlobalEnumerations.SMSPackageStates.PLUGIN_DISCONTINUED;
                                returnPackage.PkgDiscontinuedPlugin = rule.PluginFullname;

                                return returnPackage;
                            }
                            else if (retcode == GlobalEnumerations.IOReturnCodes.FileNotFound)
                            {
                                returnPackage.Status = GlobalEnumerations.SMSPackageStates.PLUGIN_NOT_FOUND;
                                return returnPackage;
                            }
                        }
                        else
                        {
                            // A missing plugin file only sets FILE_NOT_FOUND without returning.
                            // The loop keeps going, so this status reaches the caller unless a
                            // later rule returns with another one.
                            returnPackage.Status = GlobalEnumerations.SMSPackageStates.FILE_NOT_FOUND;
                        }
                    }
                    catch
                    { }
                }
                else if (tmpPluginState == GlobalEnumerations.PluginStates.Discontinued)
                {
                    returnPackage.Status = GlobalEnumerations.SMSPackageStates.PLUGIN_DISCONTINUED;
                    returnPackage.PkgDiscontinuedPlugin = rule.PluginFullname;

                    return returnPackage;
                }

                // Whatever path led here, a plugin of type Invalid ends the load with
                // FILE_NOT_FOUND; rules handled earlier keep the Plugin they were already given.
                if (tmpPlugin.Type == GlobalEnumerations.NGPluginTypes.Invalid)
                {
                    returnPackage.Status = GlobalEnumerations.SMSPackageStates.FILE_NOT_FOUND;
                    return returnPackage;
                }

                // A rule gets its Plugin and PluginState only after passing every check above, and
                // rules are handled in Rules order.
                rule.Plugin = tmpPlugin;
                rule.PluginState = tmpPluginState;
            }

            // A staging file with zero rules gets one new rule with firmware download enabled; the
            // null check covers AddNewRule producing no rule.
            if (returnPackage.Rules.Count == 0)
            {
                //Stating File has no rules, we have to add one rule
                SMSRule newRule;
                returnPackage.AddNewRule(out newRule);
                if (newRule != null)
                {
                    newRule.EnableFirmwareDownload = true;
                }
            }
            // The freshly loaded package is marked as saved, so it starts with no pending changes.
            returnPackage.GlobalData.IsSaved = true;

            // Labels: more than one rule gives Multiple, a single rule with no plugin gives
            // Undefined, and otherwise the single rule's plugin family is used. A two-rule package
            // is labelled Multiple whatever its plugins are. Any exception is swallowed, so a
            // failing list update never fails the load.
            if (UpdateRecentFileList)
            {
                try
                {
                    if (returnPackage.Rules.Count > 0)
                    {
                        if (returnPackage.Rules.Count > 1)
                        {
                            Resources.UpdateRecentFileList(new FileItem(GlobalEnumerations.FileTypes.SDF, returnPackage.Name,
                                returnPackage.Version, Filepath, Properties.NGApplicationManagerRes.Multiple,
                                File.GetLastAccessTime(Filepath)));
                        }
                        else if (returnPackage.Rules[0].Plugin == null)
                        {
                            Resources.UpdateRecentFileList(new FileItem(GlobalEnumerations.FileTypes.SDF, returnPackage.Name,
                                returnPackage.Version, Filepath, Properties.NGApplicationManagerRes.Undefined,
                                File.GetLastAccessTime(Filepath)));
                        }
                        else
                        {
                            Resources.UpdateRecentFileList(new FileItem(GlobalEnumerations.FileTypes.SDF, returnPackage.Name,
                                returnPackage.Version, Filepath, returnPackage.Rules[0].Plugin.Family,
                                File.GetLastAccessTime(Filepath)));
                        }
                    }
                }
                catch (Exception) { }
            }
            return returnPackage;
        }

        /// <summary>
        /// Returns the removable drives from the system
        /// </summary>
        public List<string> GetRemovableFlashDriveList()
        {
            // Collects the root names of drives whose DriveType is Removable and skips every other
            // drive type; the result is an empty list when there are none.
            List<string> removableFlashDrives = new List<string>();
            DriveInfo[] allDrives = DriveInfo.GetDrives();
            foreach (DriveInfo d in allDrives)
            {
                if (d.DriveType == DriveType.Removable)
                    removableFlashDrives.Add(d.Name);
            }
            return removableFlashDrives;
        }

        public GlobalEnumerations.IOReturnCodes IsSDFFolderExist(SMSPackage Package, string FolderPath)
        {
            // Delegates to the static SFDManager check; the instance field sfdManager is not used
            // here.
            return NGSFDManager.SFDManager.IsSDFFolderExist(Package,FolderPath);
        }

        /// <summary>
        /// the usb drive will have the following file management:
        /// 1. if the usb drive has the file Package.sfd: a staging file, we will notified the user that the current
        /// file will be overridden, update the file if the user selects ok.    
        /// 2. if the usb drive has the sfd folder, and a set of configuration of scanners, we need to verify that
        /// the folder is the same as the new package information: meaning the save will simple overridden the
        /// configuration file with the same name as they existed in the media prior the save, here are the steps
        /// to decide:
        ///     a. if exist but same package content = Package.sfd: (from #1 above) override (happens from within the app)
        ///     b. if didn't exist = Package.sfd: (from #1 above) override (happens from within the app)
        ///     c. if exist, with different package content or with sfd folder and no configuration then delete all
        ///     the content of the folder and recreate the contents (this happens outside the app).
        /// </summary>
        public GlobalEnumerations.IOReturnCodes SaveSFDPackage(SMSPackage Package, string Foldername)
        {
            // Maps each rule Id to the path returned by SaveScannerConfiguration. Only rules with
            // a plugin and EnableConfigureScanner false contribute, and for each one the connected
            // scanner's current settings are saved under the Defaults config name. A duplicate
            // rule Id makes Dictionary.Add throw.
            Dictionary<int, string> savedScannerList = new Dictionary<int, string>();
            foreach (SMSRule rule in Package.Rules)
            {
                if (!rule.EnableConfigureScanner && rule.Plugin!=null)
                {
                    Scanner scannerObject = GetScanner(rule.Plugin);
                    // One scanner that is not Connected aborts the save with ScannerNotConnected
                    // before sfdManager writes anything; configurations already saved for earlier
                    // rules are not removed.
                    if (!scannerObject.State.Equals(GlobalEnumerations.ScannerObjectStates.Connected))
                        return GlobalEnumerations.IOReturnCodes.ScannerNotConnected;
                    scannerObject.ConfigName =  Properties.NGApplicationManagerRes.Defaults;
                    savedScannerList.Add(rule.Id, SaveScannerConfiguration(scannerObject));
                }
            }
            return sfdManager.SaveSFDPackage(Package, Foldername, savedScannerList);
        }

        public GlobalEnumerations.IOReturnCodes SaveSFDPackageToFile(SMSPackage Package, string Filename, bool UpdateRecentFileList)
        {
            // Builds the same rule-to-configuration capture as SaveSFDPackage, but the target is a
            // single file and the recent-file list can be updated afterwards.
            Dictionary<int, string> savedScannerList = new Dictionary<int, string>();
            foreach (SMSRule rule in Package.Rules)
            {
                if (!rule.EnableConfigureScanner && rule.Plugin != null)
                {
                    Scanner scannerObject = GetScanner(rule.Plugin);
                    if (!scannerObject.State.Equals(GlobalEnumerations.ScannerObjectStates.Connected))
                        return GlobalEnumerations.IOReturnCodes.ScannerNotConnected;
                    scannerObject.ConfigName = Properties.NGApplicationManagerRes.Defaults;
                    savedScannerList.Add(rule.Id, SaveScannerConfiguration(scannerObject));
                }
            }
            GlobalEnumerations.IOReturnCodes result = sfdManager.SaveSFDPackageToFile(Package, Filename, savedScannerList);
            // The recent list is updated only on NoError, when requested, and when the package has
            // rules. It uses the same Multiple, Undefined or family labels as GetSFDPackage, but
            // here exceptions from the update are not caught.
            if (result == GlobalEnumerations.IOReturnCodes.NoError && UpdateRecentFileList && Package.Rules.Count > 0)
            {
                if (Package.Rules.Count > 1)
                {
                    Resources.UpdateRecentFileList(new FileItem(GlobalEnumerations.FileTypes.SDF, Package.Name,
                        Package.Version, Filename, Properties.NGApplicationManagerRes.Multiple,
                        File.GetLastAccessTime(Filename)));
                }
                else if (Package.Rules[0].Plugin == null)
                {
                    Resources.UpdateRecentFileList(new FileItem(GlobalEnumerations.FileTypes.SDF, Package.Name,
                        Package.Version, Filename, Properties.NGApplicationManagerRes.Undefined,
                        File.GetLastAccessTime(Filename)));
                }
                else
                {
                    Resources.UpdateRecentFileList(new FileItem(GlobalEnumerations.FileTypes.SDF, Package.Name,
                        Package.Version, Filename, Package.Rules[0].Plugin.Family,
                        File.GetLastAccessTime(Filename)));
                }
            }
            return result;
        }

        public bool EmailStagingPackage(SMSPackage Package)
        {
            // Package.Filename is changed for a while to name the attachment, and every exit path
            // below restores origPath.
            string origPath = Package.Filename;
            try
            {
                string fname = Path.GetFileNameWithoutExtension(Package.Filename);
                // A package with no file on disk gets a generated name: the StagingPackage
                // resource, then the package name, "_", the current date as yyyy.MM.dd, and
                // ".sfdpkg". For a package named "Line1" this is the StagingPackage resource
                // followed by "Line1_", the date and ".sfdpkg".
                if (!File.Exists(origPath))
                {
                    Package.Filename = Properties.NGApplicationManagerRes.StagingPackage + Package.Name + "_" + DateTime.Now.ToString("yyyy.MM.dd") + ".sfdpkg";
                    fname = Path.GetFileNameWithoutExtension(Package.Filename);
                }
                // In the vendor-supplied body template, %sfdfilename% becomes the file name
                // without extension and %notes% becomes the package notes.
                string emailText = VendorInfo.GetText("staging-email-body");

                emailText = emailText.Replace("%sfdfilename%", fname);
                emailText = emailText.Replace("%notes%", Package.Notes);

                // GetTempFileName creates an empty temporary file. A directory with ".sfd"
                // appended to that path holds the attachment, so the attachment keeps the
                // package's own file name.
                string tempFname = Path.GetTempFileName();
                DirectoryInfo dirTemp = Directory.CreateDirectory(tempFname + ".sfd");
                tempFname = tempFname + ".sfd" + @"\" + Path.GetFileName(Package.Filename);
                // A leftover file with the same name is deleted first; if the delete fails, the
                // email is abandoned and false is returned.
                if (File.Exists(tempFname))
                {
                    try
                    {
                        File.Delete(tempFname);
                    }
                    catch (Exception)
                    {
                        Package.Filename = origPath;
                        return false;
                    }
                }

                // The package is saved with UpdateRecentFileList false so the temp copy never
                // shows up in the recent list. This save still needs connected scanners for rules
                // that use default configurations.
                GlobalEnumerations.IOReturnCodes result = SaveSFDPackageToFile(Package, tempFname, false);
                if (result == GlobalEnumerations.IOReturnCodes.NoError)
                {
                    NGEmailClient.EmailClient email = new NGEmailClient.EmailClient();
                    ArrayList attachments = new ArrayList();
                    attachments.Add(tempFname);
                    // The recipient list is empty. The subject is the package name, " - ", the
                    // file name without extension, and the resource message.
                    email.SendEmail(new ArrayList(), Package.Name + " - " + fname + " " + Properties.NGApplicationManagerRes.StagingPackageOption_Message
                        , attachments, emailText);
                }
                // Cleanup runs after SendEmail returns. The .sfd directory is deleted recursively,
                // then the placeholder file from GetTempFileName, which is the directory path with
                // the ".sfd" extension removed.
                dirTemp.Delete(true);
                File.Delete(Path.ChangeExtension(dirTemp.FullName, null));
                Package.Filename = origPath;
                // A failed save returns false only after cleanup; any exception thrown anywhere
                // also restores the filename and returns false.
                if (result != GlobalEnumerations.IOReturnCodes.NoError)
                    return false;
            }
            catch
            {
                Package.Filename = origPath;
                return false;
            }
            return true;
        }

        public Scanner GetSFDScannerDOM(SMSPackage Package)
        {
            // Builds a Scanner object that describes the package rather than a device. Its file
            // name is the StagingPackage resource, the package name, "_" and the date as
            // yyyy.MM.dd, with no extension.
            Scanner tmpSCN = new Scanner();
            tmpSCN.ConfigName = Package.Name;
            tmpSCN.ConfigFileName = Properties.NGApplicationManagerRes.StagingPackage + Package.Name + "_" + DateTime.Now.ToString("yyyy.MM.dd");
            tmpSCN.Notes = Package.Notes.Trim();
            tmpSCN.ConfigFileVersion = Package.Version;
            try
            {
                // The modified date is the package file's LastWriteTime; if building the FileInfo
                // or reading the time throws, DateTime.MinValue is used instead.
                tmpSCN.ConfigFileModifiedDate = new FileInfo(Package.Filename).LastWriteTime;
            }
            catch (Exception) { tmpSCN.ConfigFileModifiedDate = DateTime.MinValue; }

            // Nesting: a ScannerParameters item holds categoryLevelGroup (SYMBOLOGIES, CATEGORY),
            // which holds ruleLevelGroup (SYMBOLOGIES, DEFAULT), which holds the "DEV" anchor
            // group. Each rule's device group is appended to the anchor group in the loop below.
            ParameterGroup anchorGroup = new ParameterGroup();
            anchorGroup.UIType = "DEFAULT";
            anchorGroup.Name = "DEV";
            anchorGroup.Title = "Devices";
            
            ParameterItem newSMSpecificItem = new ParameterItem();
            newSMSpecificItem.ItemType = GlobalEnumerations.NGItemTypes.Group;
            ParameterItem newRuleLevelSPecific = new ParameterItem();
            newRuleLevelSPecific.ItemType = GlobalEnumerations.NGItemTypes.Group;
            
            ParameterItem newCategoryLevelSpecific = new ParameterItem();
            newCategoryLevelSpecific.ItemType = GlobalEnumerations.NGItemTypes.Group;
            
            ParameterGroup categoryLevelGroup = new ParameterGroup();
            categoryLevelGroup.Name = "SYMBOLOGIES";
            categoryLevelGroup.UIType = "CATEGORY";
            categoryLevelGroup.Title = "CAT-SYMBOLOGIES";
            categoryLevelGroup.Items.Add(newRuleLevelSPecific);

            ParameterGroup ruleLevelGroup = new ParameterGroup();
            ruleLevelGroup.Name = "SYMBOLOGIES";
            ruleLevelGroup.UIType = "DEFAULT";
            ruleLevelGroup.Title = "CAT-LEVEL-SYMBOLOGIES";
            ruleLevelGroup.Items.Add(newCategoryLevelSpecific);

            // The Item links are set after the groups already hold these item objects; this works
            // because the groups and the links refer to the same item instances.
            newSMSpecificItem.Item = categoryLevelGroup;
            newCategoryLevelSpecific.Item = anchorGroup;
            newRuleLevelSPecific.Item = ruleLevelGroup;

            // Only the outermost item goes into ScannerParameters; everything else is reached
            // through it.
            tmpSCN.ScannerParameters.Add(newSMSpecificItem);

            // Device groups are numbered from 1 in Rules order, so the first rule becomes device
            // group 1.
            int tmpCount = 1;
            // GetNewSFDItem files every parameter under RawParameterGroups[Category.ToString()],
            // so this "SYMBOLOGIES" raw group has to exist before the loop runs.
            tmpSCN.RawParameterGroups.Add("SYMBOLOGIES", new RawParameterGroup("SYMBOLOGY", Properties.NGApplicationManagerRes.DeviceGroups));
            List<string> groupTitles = new List<string>();

            foreach (SMSRule rule in Package.Rules)
            {
                ParameterItem newSymbologyItem = new ParameterItem();
                newSymbologyItem.ItemType = GlobalEnumerations.NGItemTypes.Group;

                ParameterGroup newSymbology = new ParameterGroup();
                // The title is the DeviceGroup resource, a space and the counter, for example
                // device group 2 for the second rule. Each row's AbsolutePath is also set to this
                // title.
                newSymbology.Title = Properties.NGApplicationManagerRes.DeviceGroup + " " + tmpCount.ToString();
                groupTitles.Add(newSymbology.Title + Environment.NewLine);
                newSymbology.ShowTitle = true;
                newSymbology.UIType = "DEFAULT";

                // A rule with no plugin, or with a plugin that is not available, shows only a
                // PlugIn row reading NotSelected; it gets no model, configuration or firmware
                // rows.
                if (rule.Plugin == null || !rule.Plugin.IsAvailable)
                {
                    newSymbology.Items.Add(GetNewSFDItem(Properties.NGApplicationManagerRes.PlugIn,
                        Properties.NGApplicationManagerRes.NotSelected,
                        tmpSCN, Categories.SYMBOLOGIES, newSymbology.Title));
                }
                else
                {
                    newSymbology.Items.Add(GetNewSFDItem(Properties.NGApplicationManagerRes.PlugIn,
                        rule.Plugin.Family+"-"+rule.Plugin.Name,
                        tmpSCN, Categories.SYMBOLOGIES, newSymbology.Title));

                    // The row title is chosen by comparing each model's value with Models[0]. The
                    // first model carries the SupportedModels label, and later models get a single
                    // space as their title.
                    foreach (string model in rule.Plugin.Models)
                    {
                        newSymbology.Items.Add(GetNewSFDItem(
                            (rule.Plugin.Models[0] == model ? Properties.NGApplicationManagerRes.SupportedModels : " "),
                            model, tmpSCN, Categories.SYMBOLOGIES, newSymbology.Title));
                    }

                    // The configuration row shows the file name of ConfigFileSource when a
                    // configuration file is used, and FactoryDefaults when it is not.
                    if (rule.EnableConfigureScanner)
                    {
                        newSymbology.Items.Add(GetNewSFDItem(Properties.NGApplicationManagerRes.ConfigurationFile,
                            Path.GetFileName(rule.ConfigFileSource),
                            tmpSCN, Categories.SYMBOLOGIES, newSymbology.Title));
                    }
                    else
                    {
                        newSymbology.Items.Add(GetNewSFDItem(Properties.NGApplicationManagerRes.ConfigurationFile,
                            Properties.NGApplicationManagerRes.FactoryDefaults,
                            tmpSCN, Categories.SYMBOLOGIES, newSymbology.Title));
                    }
                    // A firmware row appears only when firmware download is enabled; it shows the
                    // plugin's full name followed by its firmware in parentheses.
                    if (rule.EnableFirmwareDownload == true)
                    {
                        newSymbology.Items.Add(GetNewSFDItem(Properties.NGApplicationManagerRes.UpdateFirmwareTo,
                            rule.Plugin.FullName + " (" + rule.Plugin.Firmware + ")",
                            tmpSCN, Categories.SYMBOLOGIES, newSymbology.Title));
                    }
                }
                newSymbologyItem.Item = newSymbology;
                anchorGroup.Items.Add(newSymbologyItem);
                tmpCount += 1;
            }

            return tmpSCN;
        }

        private ParameterItem GetNewSFDItem(string Name, string Value, Scanner targetScanner, Categories Category, string Path)
        {
            ParameterItem newItem = new ParameterItem();
            newItem.ItemType = GlobalEnumerations.NGItemTypes.Parameter;

            Parameter para = new Parameter();

            // IDs come from the dictionary's count, giving "1", then "2", and so on. They stay
            // unique only while this method is the only thing adding entries, because Add throws
            // on a duplicate ID.
            para.ID = (targetScanner.RawParameterDictionary.Count + 1).ToString();
            para.Title = Name;
            para.AbsolutePath = Path;
            // Current and default values are both set to Value, so every row starts out unchanged.
            para.CurrentValue = new ParameterValue(Value, Value);
            para.DefaultValue = new ParameterValue(Value, Value);
            para.IsRealParameter = true;
            para.UIType = "STRING";
            para.Permission = "R W P";
            para.ValueType = "STRING";

            // Each parameter is registered in the named raw group and in RawParameterDictionary;
            // the indexer throws if that raw group is missing.
            targetScanner.RawParameterGroups[Category.ToString()].Parameters.Add(para);
            targetScanner.RawParameterDictionary.Add(para.ID, para);

            newItem.Item = para;
            return newItem;
        }

        MetadataInformation ISFDApplicationManagerHelper.ReadMetadataDatInfo(string pluginPath)
        {
            // An explicit interface member that passes the call straight to pluginManager.
            return this.pluginManager.ReadMetadataDatInfo(pluginPath);
        }

        bool ISFDApplicationManagerHelper.IsFirmwareFileValid(System.IO.FileInfo fileinfo, string hashFromMetadata)
        {
            // An explicit interface member; the firmware hash check is done by
            // pluginManager.IsFirmwareValid.
            return this.pluginManager.IsFirmwareValid(fileinfo, hashFromMetadata);
        }

        public bool DecodeSynapseBuffer(Scanner ScannerObject, string SynapseBuffer)
        {
            // cableGrp starts as an empty group, so if no CABLE group is found every lookup below
            // returns an empty name.
            ParameterGroup cableGrp = new ParameterGroup();
            // The scan stops at the first top-level group named "CABLE" and, inside it, takes the
            // first subgroup whose UIType is "CABLE".
            foreach (ParameterItem pItem in ScannerObject.ScannerParameters)
            {
                if (pItem.ItemType == GlobalEnumerations.NGItemTypes.Group)
                {
                    if (((ParameterGroup)pItem.Item).Name != "CABLE")
                        continue;
                    foreach (ParameterItem subItem in ((ParameterGroup)pItem.Item).Items)
                    {
                        if (subItem.ItemType != GlobalEnumerations.NGItemTypes.Group)
                            continue;
                        if (((ParameterGroup)subItem.Item).UIType != "CABLE")
                            continue;
                        cableGrp = ((ParameterGroup)subItem.Item);
                        break;
                    }
                    break;
                }
            }
            // Decoding runs when the scanner has a parameter keyed "135" or when a non-empty
            // buffer is passed in. The "135" parameter's current value takes priority over
            // SynapseBuffer.
            if (ScannerObject.RawParameterDictionary.ContainsKey("135")
                || SynapseBuffer != string.Empty)
            {
                try
                {
                    Dictionary<int, string> data = new Dictionary<int, string>();
                    if (ScannerObject.RawParameterDictionary.ContainsKey("135"))
                    {
                        // The default value of "135" is padded by FillBuffer and passed to
                        // AddDefaultCables before the current value is decoded.
                        string defaultSynapse = ScannerObject.RawParameterDictionary["135"].DefaultValue.Value;
                        defaultSynapse = FillBuffer(defaultSynapse);
                        AddDefaultCables(defaultSynapse, ScannerObject); // identifying default cable group.
                        string synapestring = ScannerObject.RawParameterDictionary["135"].CurrentValue.Value.Trim();
                        // GetCableConfiguration returns pairs of parameter ID and value, decoded
                        // with format version "1.0".
                        data = synapseCodec.GetCableConfiguration(synapestring, "1.0");
                    }
                    else
                    {
                        data = synapseCodec.GetCableConfiguration(SynapseBuffer.Trim(), "1.0");
                    }
                    // For each decoded ID, its cable group name fills the first empty slot among
                    // ConfiguredCables keys 1, 2 and 3; a fourth distinct cable is not recorded.
                    // An ID with no group gives "", which matches an empty slot and so changes
                    // nothing. The value is applied only if the ID exists in
                    // RawParameterDictionary.
                    foreach (int paraID in data.Keys)
                    {
                        string cableGroupName = GetCableNameForID(cableGrp, paraID);
                        if (!ScannerObject.ConfiguredCables.ContainsValue(cableGroupName))
                        {
                            if (ScannerObject.ConfiguredCables[1] == "")
                                ScannerObject.ConfiguredCables[1] = cableGroupName;
                            else if (ScannerObject.ConfiguredCables[2] == "")
                                ScannerObject.ConfiguredCables[2] = cableGroupName;
                            else if (ScannerObject.ConfiguredCables[3] == "")
                                ScannerObject.ConfiguredCables[3] = cableGroupName;
                        }

                        if (ScannerObject.RawParameterDictionary.ContainsKey(paraID.ToString()))
                        {
                            ScannerObject.RawParameterDictionary[paraID.ToString()].SetCurrentValue(data[paraID]);
                        }
                    }
                    
                    Parameter tmpPara = null;
                    // If parameter "45001" has enumerated values and its current value is not
                    // among their keys, it is reset to "0" when that key exists, and otherwise to
                    // the first entry's value.
                    if (ScannerObject.RawParameterDictionary.TryGetValue("45001", out tmpPara))
                    {
                        if (tmpPara.ParaValues.Count > 0 && !tmpPara.ParaValues.ContainsKey(tmpPara.CurrentValue.Value))
                        {
                            if (tmpPara.ParaValues.ContainsKey("0"))
                            {
                                tmpPara.SetCurrentValue("0");
                            }
                            else
                            {
                                tmpPara.SetCurrentValue(tmpPara.ParaValues.First().Value);
                            }
                        }
                    }
                }
                catch (NGSynapseCodec.BufferDecodingFailedException)
                {
                    // Both catch blocks rethrow unchanged, so a decoding failure reaches the
                    // caller as BufferDecodingFailedException.
                    throw;
                }
                catch (Exception)
                {
                    throw;
                }
            }
            // A second pass, separate from decoding: any raw parameter with an ID from 45000 to
            // 49999 whose current value differs from its default also marks its cable group, using
            // the same slot filling. IDs that don't parse become 0 and are skipped.
            foreach (Parameter r in ScannerObject.RawParameterDictionary.Values)
            {
                int paraID;
                Int32.TryParse(r.ID, out paraID);
                if (paraID >= 45000 && paraID <= 49999 && r.CurrentValue.Value != r.DefaultValue.Value)
                {
                    string cableGroupName = GetCableNameForID(cableGrp, paraID);
                    if (!ScannerObject.ConfiguredCables.ContainsValue(cableGroupName))
                    {
                        if (ScannerObject.ConfiguredCables[1] == "")
                            ScannerObject.ConfiguredCables[1] = cableGroupName;
                        else if (ScannerObject.ConfiguredCables[2] == "")
                            ScannerObject.ConfiguredCables[2] = cableGroupName;
                        else if (ScannerObject.ConfiguredCables[3] == "")
                            ScannerObject.ConfiguredCables[3] = cableGroupName;
                    }
                }
            }

            // Every path that does not throw returns true; without "383" the remaining host-type
            // step is skipped.
            if (!ScannerObject.RawParameterDictionary.ContainsKey("383"))
                return true;

            int hostType;
            // The "383" value is parsed as an int, giving 0 when it isn't numeric, and looked up
            // in HostTypeMapping. RebootDefaultCable is set only if a group with the mapped name
            // exists in the tree.
            Int32.TryParse(ScannerObject.RawParameterDictionary["383"].CurrentValue.Value, out hostType);
            Dictionary<int, string> hostTypeMapping = GlobalEnumerations.HostTypeMapping();
            if (!hostTypeMapping.ContainsKey(hostType))
            {
                return true;
            }

            if (ScannerObject.SearchScannerParaGroup(ScannerObject.ScannerParameters, hostTypeMapping[hostType]) != null)
                ScannerObject.RebootDefaultCable = hostTypeMapping[hostType];
            return true;
        }

        /// <summary>
        /// Searches recursively. It returns the name of the direct child group of CableGroup whose
        /// subtree holds a parameter with this ID, returns "found" when the parameter sits directly
        /// in CableGroup, and returns "" when there is no match. Example: CABLE holds group "USB",
        /// which holds "45010"; the nested call returns "found", so the caller gets "USB". Groups
        /// with no name are renamed Untitled during the search.
        /// </summary>
        private string GetCableNameForID(ParameterGroup CableGroup, int paraID)
        {
            foreach (ParameterItem c in CableGroup.Items)
            {
                if (c.ItemType == GlobalEnumerations.NGItemTypes.Group)
                {
                    ParameterGroup pg = (ParameterGroup)c.Item;
                    if (pg.Name == "")
                        pg.Name = Properties.NGApplicationManagerRes.Untitled;
                    if ((GetCableNameForID(pg, paraID)) != "")
                    {
                        return pg.Name;
                    }
                }
                else if (c.ItemType == GlobalEnumerations.NGItemTypes.Parameter)
                {
                    Parameter p = (Parameter)c.Item;
                    if (p.ID == paraID.ToString().Trim())
                    {
                        return "found";
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Collects parameter values from the configured cables' groups, overlays changed raw
        /// parameters whose IDs begin with 45, and encodes the result into one buffer.
        /// </summary>
        public string EncodeSynapseBuffer(Scanner ScannerObject)
        {
            string synapseCode = "";
            Dictionary<int, string> cableParameters = new Dictionary<int,string>();
            ParameterGroup CableGroup = ScannerObject.SearchScannerParaGroup(ScannerObject.ScannerParameters,"CABLE");
            if (CableGroup != null)
            {
                // Each non-blank cable alias is looked up under CABLE, and the current values of
                // its parameters with IDs from 45000 to 49999 are collected. CreateParameterList
                // uses Add, so one ID appearing in two configured cables throws.
                foreach (string cableAlias in ScannerObject.ConfiguredCables.Values)
                {
                    if (cableAlias.Trim() == "")
                        continue;
                    ParameterGroup cableConfigs = ScannerObject.SearchScannerParaGroup(CableGroup, cableAlias);
                    if (cableConfigs != null)
                    {
                        CreateParameterList(cableParameters, cableConfigs);
                    }
                }
            }
            foreach (Parameter para in ScannerObject.RawParameterDictionary.Values)
            {
                // Matches only five-character IDs starting with "45" whose value differs from the
                // default. A new ID is added. An existing ID is replaced only while the
                // cable-group value still equals the default. Example: with default "0", cable
                // value "2" and raw value "1", the result stays "2"; with cable value "0" it
                // becomes "1".
                if (para.ID.Length == 5 && para.ID.StartsWith("45") && para.CurrentValue.Value != para.DefaultValue.Value)
                {
                    int paraID = 0;
                    if (Int32.TryParse(para.ID, out paraID))
                    {
                        if (cableParameters.ContainsKey(paraID))
                        {
                            /*To ensure that Synapse Set&Stored values are not overridden while encoding the synapse*/
                            if (cableParameters[paraID] == para.DefaultValue.Value)
                            {
                                cableParameters[paraID] = para.CurrentValue.Value;
                            }
                        }
                        else
                        {
                            cableParameters.Add(paraID, para.CurrentValue.Value);
                        }
                    }
                }
            }
            try
            {
                // The parameters are encoded with format version "1.0", and any exception reaches
                // the caller unchanged.
                synapseCode = synapseCodec.GetSynapseBuffer(cableParameters, "1.0");
            }
            catch (Exception)
            {
                throw;
            }
            return synapseCode;
        }

        /// <summary>
        /// Walks the group depth-first and adds every parameter whose ID parses to a number from
        /// 45000 to 49999; IDs that are not numeric are skipped.
        /// </summary>
        private void CreateParameterList(Dictionary<int, string> inputData, ParameterGroup ParameterGroup)
        {
            foreach (ParameterItem item in ParameterGroup.Items)
            {
                if (item.ItemType == GlobalEnumerations.NGItemTypes.Parameter)
                {
                    Parameter p = (Parameter)item.Item;
                    int paraID = 0;
                    if (Int32.TryParse(p.ID, out paraID))
                    {
                        if (paraID >= 45000 && paraID <= 49999)
                        {
                            inputData.Add(paraID, p.CurrentValue.Value);
                        }
                    }
                }
                else if (item.ItemType == GlobalEnumerations.NGItemTypes.Group)
                {
                    CreateParameterList(inputData, (ParameterGroup)item.Item);
                }
            }
        }

        /// <summary>
        /// Raised with this manager as the sender each time the subscribed plugin manager reports
        /// file corruption.
        /// </summary>
        public event EventHandler FileCorruptionErrorRaised;

        public void ReleasePluginConfigListeners()
        {
            if (pluginManager != null)
            {
                // Each call removes one subscription. Calling InitPluginConfigListerners twice
                // subscribes twice and relays each event twice until it is released twice.
                pluginManager.FileCorruptionErrorOccured -= this.pluginManager_FileCorruptionErrorOccured;
            }
        }

        public void InitPluginConfigListerners()
        {
            if (pluginManager != null)
            {
                pluginManager.FileCorruptionErrorOccured += this.pluginManager_FileCorruptionErrorOccured;
            }
        }


        private void pluginManager_FileCorruptionErrorOccured(object sender, EventArgs e)
        {
            // When no handler is attached, nothing is raised.
            if (FileCorruptionErrorRaised != null)
            {
                this.FileCorruptionErrorRaised(this, new EventArgs());
            }
        }

        public bool CloneScanner(Scanner ScannerSource, out Scanner ScannerClone)
        {
            // Clones by a file round trip: the source configuration is saved, then a new Scanner
            // is loaded from that path. If no file was written, the clone is an empty Scanner and
            // false is returned.
            string tempLoc = SaveScannerConfiguration(ScannerSource);
            if (File.Exists(tempLoc))
            {
                ScannerClone = GetScanner(tempLoc);
                // When the source's only raw group is "IMAGING", the clone is also passed through
                // GetImageSettingsOnly.
                if (ScannerSource.RawParameterGroups.Count == 1 && ScannerSource.RawParameterGroups.ContainsKey("IMAGING"))
                {
                    this.GetImageSettingsOnly(ScannerClone);
                }
                return true;
            }
            ScannerClone = new Scanner();
            return false;
        }

        public bool Email2DBarcode(Scanner ScannerObject, string FullModelName)
        {
            try
            {

                // np1 serves the print dialog and np2 the summary report; both are initialized and
                // refreshed before SaveSummaryReport writes the RTF. The RTF name is the
                // ParameterSettings resource, the family, "_", the config name and ".rtf", for
                // example family "FamA" and config "Cfg1" give ParameterSettings followed by
                // "FamA_Cfg1.rtf".
                NGPrint np1 = new NGPrint();
                NGPrint np2 = new NGPrint();

                GetManager().InitializePrintDialog(ScannerObject, ref np1, true);
                GetManager().RefreshPrintDialog(ScannerObject, ref np1, true);

                GetManager().InitializeSummaryReportPrintDialog(ScannerObject, ref np2, true);
                GetManager().RefreshSummaryReportPrintDialog(ScannerObject, ref np2);

                GetManager().SaveSummaryReport(Paths.Temp + Properties.NGApplicationManagerRes.ParameterSettings + ScannerObject.Family + "_" +
                    ScannerObject.ConfigName + ".rtf");

                NGEmailClient.EmailClient client = new NGEmailClient.EmailClient();

                ArrayList attachments = new ArrayList();
                string bodyText = VendorInfo.GetText("config-email-barcode-body");

                bodyText = bodyText.Replace("%scannermodel%", FullModelName);
                bodyText = bodyText.Replace("%configfilename%", Path.GetFileNameWithoutExtension(ScannerObject.ConfigFileName));
                bodyText = bodyText.Replace("%configfilemodifieddate%", ScannerObject.ConfigFileModifiedDate.ToString());
                // A null Plugin throws here, and the catch then returns false.
                bodyText = bodyText.Replace("%pluginname%", ScannerObject.Plugin.FullNameEx);

                // Every file in the barcode-image folder under the user's temp path is attached,
                // along with the RTF if it exists.
                if (Directory.Exists(Path.GetTempPath() + "123Scan2BarcodeImages"))
                {
                    string[] filePaths = Directory.GetFiles(Path.GetTempPath() + "123Scan2BarcodeImages");
                    foreach (string s in filePaths)
                        attachments.Add(s);
                }
                if (File.Exists(Paths.Temp + Properties.NGApplicationManagerRes.ParameterSettings + ScannerObject.Family + "_" +
                    ScannerObject.ConfigName + ".rtf"))
                {
                    attachments.Add(Paths.Temp + Properties.NGApplicationManagerRes.ParameterSettings + ScannerObject.Family + "_" +
                    ScannerObject.ConfigName + ".rtf");
                }
                client.SendEmail(new ArrayList(), Path.GetFileNameWithoutExtension(ScannerObject.ConfigFileName), attachments, bodyText);
                // After sending, the image folder is deleted recursively and the RTF is removed.
                // If an exception occurs earlier, false is returned and files already written are
                // left in place.
                string[] directoryPaths = Directory.GetDirectories(Path.GetTempPath(), "123Scan2BarcodeImages");
                foreach (string tmpPath in directoryPaths)
                    Directory.Delete(tmpPath, true);

                if (File.Exists(Paths.Temp + Properties.NGApplicationManagerRes.ParameterSettings + ScannerObject.Family + "_" +
                    ScannerObject.ConfigName + ".rtf"))
                {
                    File.Delete(Paths.Temp + Properties.NGApplicationManagerRes.ParameterSettings + ScannerObject.Family + "_" +
                    ScannerObject.ConfigName + ".rtf");
                }

            }
            catch
            {
                return false;
            }
            return true;
        }

        public bool EmailScannerConfiguration(Scanner ScannerObject)
        {
            try
            {

                // The original file name and modified date are kept so they can be put back after
                // the save below, leaving the scanner object with its previous file identity.
                string origCFN = Path.GetFileNameWithoutExtension(ScannerObject.ConfigFileName);
                string origCFN2 = ScannerObject.ConfigFileName;
                DateTime origCFMD = ScannerObject.ConfigFileModifiedDate;

                string bodyText = VendorInfo.GetText("config-email-body");

                bodyText = bodyText.Replace("%family%", ScannerObject.Family);
                bodyText = bodyText.Replace("%configfilename%", Path.GetFileName(ScannerObject.ConfigFileName));
                bodyText = bodyText.Replace("%configname%", ScannerObject.ConfigName);
                bodyText = bodyText.Replace("%version%", ScannerObject.ConfigFileVersion);
                bodyText = bodyText.Replace("%configfilemodifieddate%", ScannerObject.ConfigFileModifiedDate.ToString());
                bodyText = bodyText.Replace("%pluginname%", ScannerObject.Plugin.FullNameEx);
                bodyText = bodyText.Replace("%notes%", ScannerObject.Notes);
                // The attachment path is Paths.Temp, a backslash and the config file name. An
                // existing file there is deleted and rewritten; if that throws, the configuration
                // is saved with the NG_CONFIG_SECURE protocol and its returned path becomes the
                // attachment.
                string emailfolder = Paths.Temp + @"\" + Path.GetFileName(ScannerObject.ConfigFileName);
                if (File.Exists(emailfolder))
                {
                    try
                    {
                        File.Delete(emailfolder);
                        SaveScannerConfiguration(ScannerObject, emailfolder);
                    }
                    catch (Exception)
                    {
                        /*we have better chance to find the file under %localapp%/tmp folder, if we
                         can't use the application directory*/
                        emailfolder = SaveScannerConfiguration(ScannerObject,GlobalEnumerations.EConfigurationProtocols.NG_CONFIG_SECURE);
                    }
                }
                else
                {
                    SaveScannerConfiguration(ScannerObject, emailfolder);
                }

                ScannerObject.ConfigFileModifiedDate = origCFMD;
                ScannerObject.ConfigFileName = origCFN2;

                NGEmailClient.EmailClient email = new NGEmailClient.EmailClient();
                ArrayList attachments = new ArrayList();
                attachments.Add(emailfolder);
                // The subject is the family, " - ", the original name without extension, and the
                // resource message. Any exception returns false; true is returned once SendEmail
                // completes.
                email.SendEmail(new ArrayList(), ScannerObject.Family + " - " + origCFN + " " + Properties.NGApplicationManagerRes.ConfigurationOptions_Message
                    , attachments, bodyText);
            }
            catch
            {
                return false;
            }
            return true;
        }
        #endregion
    }
}
