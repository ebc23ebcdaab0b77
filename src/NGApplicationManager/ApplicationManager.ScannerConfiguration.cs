/*
 * Builds Scanner objects either from a connected scanner's live configuration or from a saved
 * configuration file, and looks up matching scanner plug-in versions in the local plug-in
 * catalogue. Both load paths start from a Scanner template built from a plug-in, write parameter
 * values into its RawParameterDictionary, and then run optional ADF, DLP, flexi-script (MDF/UDI)
 * and synapse decoding steps. Each optional step runs only when its trigger parameter ID is in
 * that dictionary. Errors come back as values rather than thrown exceptions: a Scanner whose State
 * names the failure, or a ScannerPlugInVersion with IsAvailable false. The plug-in helpers share
 * pluginManager, and several of them apply the same RSMDriverVersion rule to a plug-in's firmware
 * download capability.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.IO;
using System.Windows.Threading;
using System.Windows;
using System.Diagnostics;
using System.Windows.Markup;
using System.Xml.Serialization;
using System.Windows.Forms;

using NGSolutionGlobals;
using NGSynapseCodec;
using NGEmailClient;
using NGScannerCommunication;

namespace NGApplicationManager
{   
    public partial class ApplicationManager : ISFDApplicationManagerHelper,IScannerDataProvider 
    {
        #region Scanner Configuration
        /// <summary>
        /// Replaces the scanner's selected decode-image codes with those named in a code-ID string.
        /// Each regex match is one ID made of two "0x" pairs separated by a space. IDs with no
        /// entry in DecodeImageCodes are skipped without error.
        /// </summary>
        private void SetSDISelectedCodes(Scanner tempScanner, string selectedCodeIDs)
        {
            // The pattern is case-sensitive and accepts only lowercase letters and digits after
            // each "0x". For example, "0x0a 0x1b 0x0c 0x2d" yields the two IDs "0x0a 0x1b" and
            // "0x0c 0x2d", while "0x0A 0x1B" yields none.
            Regex r = new Regex(@"(0x[a-z,0-9][a-z,0-9][ ]0x[a-z,0-9][a-z,0-9])");
            MatchCollection mc =r.Matches(selectedCodeIDs);
            // The list is cleared before matching, so an input with no valid IDs leaves no codes
            // selected rather than keeping the earlier selection.
            tempScanner.DecodeImageConfiguration.SelectedDecodeImageCodes.Clear();
            foreach (var m in mc)
            {
                // SingleOrDefault returns null when no code has the ID, and throws
                // InvalidOperationException if two codes share it. Any such exception propagates
                // to the caller.
                DecodeImageType codeType = tempScanner.DecodeImageConfiguration.DecodeImageCodes.SingleOrDefault(o => o.ID == m.ToString());
                if (codeType != null)
                {
                    tempScanner.DecodeImageConfiguration.SelectedDecodeImageCodes.Add(codeType);
                }
            }
        }
        /// <summary>
        /// Reads the full configuration from a connected scanner and returns it as a Scanner. Any
        /// failure is reported through State, either on the template or on a fresh Scanner built in
        /// a catch block.
        /// </summary>
        public Scanner GetScanner(SPCIScanner ConnectedScanner)
        {
            // Without a plug-in there is no parameter template to decode the buffer against, so
            // the model is reported as unsupported at once.
            if (ConnectedScanner.PlugIn == null)
            {
                return new Scanner() { State = GlobalEnumerations.ScannerObjectStates.ModelNotSupported };
            }

            Scanner tempScanner = GetScanner(ConnectedScanner.PlugIn);

            // A template that is not OK is returned as is, before any configuration is requested
            // from the device.
            if (tempScanner.State != GlobalEnumerations.ScannerObjectStates.OK) return tempScanner;

            try //spci try catch
            {
                string dataBuffer;
                SPCIStatus spciReturnCode;

                // The returned buffer is used only when the status is OK. Every other status is
                // turned into a Scanner state by the switch below.
                spciReturnCode = spciControl.GetConfiguration(ConnectedScanner, true, out dataBuffer);

                // NOCONNECTED, INPROGRESS and UNEXPECTEDERRORDURINGINIT map to FileCorrupt, and
                // NOSCANNERDETECTED maps to ModelNotSupported. Any other non-OK status becomes
                // NotAvailable.
                switch (spciReturnCode)
                {
                    case SPCIStatus.NOCONNECTED:
                    case SPCIStatus.INPROGRESS:
                    case SPCIStatus.UNEXPECTEDERRORDURINGINIT:
                        tempScanner.State = GlobalEnumerations.ScannerObjectStates.FileCorrupt;
                        break;
                    case SPCIStatus.NOSCANNERDETECTED:
                        tempScanner.State = GlobalEnumerations.ScannerObjectStates.ModelNotSupported;
                        break;
                    case SPCIStatus.OK:
                        break;
                    default:
                        tempScanner.State = GlobalEnumerations.ScannerObjectStates.NotAvailable; 
                        break;
                }    
                            
                // On a failed read the scanner is released before returning, so the device is not
                // left held by this call.
                if (tempScanner.State != GlobalEnumerations.ScannerObjectStates.OK)
                {                    
                    SPCIControl.ReleaseScanner(ConnectedScanner);
                    return tempScanner;
                }

                // Loads the raw attribute buffer into the template's parameters. Every optional
                // step below depends on which parameter IDs end up in RawParameterDictionary.
                readAttribList(tempScanner, dataBuffer, false);
                tempScanner.ConfigName = Properties.NGApplicationManagerRes.UntitledRs232;

                // ADF processing runs when either ID "392" or ID "235" is present. A failure sets
                // ADFProcessingError but does not stop the remaining steps, so a later failure can
                // overwrite this state.
                if(tempScanner.RawParameterDictionary.ContainsKey("392") || tempScanner.RawParameterDictionary.ContainsKey("235"))
                {
                    try
                    {
                        processADF(tempScanner);
                    }
                    catch (System.Exception)
                    {
                        tempScanner.State = GlobalEnumerations.ScannerObjectStates.ADFProcessingError;
                    }
                }

                // A failure in DLP processing is reported with the same ADFProcessingError state
                // that the ADF step uses.
                if (tempScanner.RawParameterDictionary.ContainsKey("646"))
                {
                    try
                    {
                        processDLP(tempScanner);
                    }
                    catch (System.Exception)
                    {
                        tempScanner.State = GlobalEnumerations.ScannerObjectStates.ADFProcessingError;
                    }
                }

                // Flexi-script processing needs ID "834". IsCofigRetrivedFromScanner is set before
                // Process is called, marking this scanner as read from a device rather than from a
                // file.
                if (tempScanner.RawParameterDictionary.ContainsKey("834"))
                {
                    try
                    {
                        tempScanner.IsCofigRetrivedFromScanner = true;
                        GetManager().FlexiScriptManagerInstance.Process(tempScanner);
                        // When processing changed the flexi-script buffer and the hex buffer still
                        // holds rules, those rules are flagged as undecodable. The category is
                        // then set to keep the edited buffer instead of regenerating it, once for
                        // MDF and once for UDI.
                        if (GetManager().FlexiScriptManagerInstance.IsFlexiScriptBufferChanged(tempScanner))
                        {
                            if (tempScanner.MDFParameterCat != null && tempScanner.MDFParameterCat.IsRulesPresentInHexBuffer)
                            {
                                tempScanner.MDFParameterCat.UndecodableRulesPresent = true;
                                tempScanner.MDFParameterCat.MDFSetting = GlobalEnumerations.DataFormattingSettings.KEEP_EDITED_BUFFER;
                            }
                            if (tempScanner.UdiParameterCat != null && tempScanner.UdiParameterCat.IsRulesPresentInHexBuffer)
                            {
                                tempScanner.UdiParameterCat.UndecodableRulesPresent = true;
                                tempScanner.UdiParameterCat.UDISetting = GlobalEnumerations.DataFormattingSettings.UDI_KEEP_EDITED_BUFFER;
                            }
                        }
                        // A preferred-symbol setting that differs from its default also counts as
                        // a change in the SYMBOLOGIES group. The group's VariationFromDefault goes
                        // up by one (for example 2 becomes 3), and ChangedByPS records the reason.
                        if(tempScanner.MDFParameterCat!=null && tempScanner.MDFParameterCat.IsRulesPresentInHexBuffer && tempScanner.MDFParameterCat.PreferredSymbol != null && !tempScanner.MDFParameterCat.IsPSDefault() && tempScanner.RawParameterGroups.ContainsKey("SYMBOLOGIES"))
                        {
                            RawParameterGroup paramGrp = tempScanner.RawParameterGroups["SYMBOLOGIES"];
                            if (paramGrp != null)
                            {
                                paramGrp.VariationFromDefault = paramGrp.VariationFromDefault + 1;
                                paramGrp.ChangedByPS = true;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                        tempScanner.State = GlobalEnumerations.ScannerObjectStates.MDFProcessingError;
                    }
                }


                // When "135" is a known parameter, the synapse data is decoded from the dictionary
                // and an empty string is passed. Otherwise the value is pulled straight from the
                // raw buffer and decoded only when it is not empty.
                if (tempScanner.RawParameterDictionary.ContainsKey("135"))
                {
                    DecodeSynapseBuffer(tempScanner,string.Empty);
                }
                else
                {
                    string synapseCableHexBuffer=getAttributeValue(dataBuffer,"135");
                    if (synapseCableHexBuffer != string.Empty)
                    {
                        DecodeSynapseBuffer(tempScanner,synapseCableHexBuffer);
                    }
               }
 
                // A failure to release is ignored so that a configuration that was read
                // successfully is still returned.
                try
                {
                    SPCIControl.ReleaseScanner(ConnectedScanner);
                }
                catch (Exception)
                {

                }

                // Cleared last so the returned scanner starts with no pending cable change,
                // whatever the decoding steps above set.
                tempScanner.IsCableSettingChanged = false;
                return tempScanner;
            }
            catch (BufferDecodingFailedException)
            {
                // This catch must stay ahead of the general one so that buffer decoding failures
                // are reported as ReadDataError. The partly built scanner is discarded.
                return new Scanner { State = GlobalEnumerations.ScannerObjectStates.ReadDataError };
            }       
            catch (System.Exception)
            {
                return new Scanner { State = GlobalEnumerations.ScannerObjectStates.ModelNotSupported };
            }
        }
        #endregion

        #region Configuration File Handling

        /// <summary>
        /// Parses XML file into scanner object
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public Scanner GetScanner(string filePath)
        {
            // Loads a configuration file and records it in the recent-file list, without checking
            // its version.
            return GetScanner(filePath,true);
        }

        public Scanner GetScanner(string filePath, bool updateRecentFilelist)
        {
            // Loads a configuration file without the version-compatibility check.
            return GetScanner(filePath, updateRecentFilelist, false);
        }

        /// <summary>
        /// Checks the file's existence, type and (optionally) version, then passes it to the loader
        /// for its format. Every rejection returns an empty Scanner that carries the path and the
        /// reason in State.
        /// </summary>
        public Scanner GetScanner(string filePath, bool updateRecentFilelist, bool validateConfigVersion)
        {
            bool isSfdConfig;

            if (File.Exists(filePath) == false)
            {
                return new Scanner("", "", "")
                {
                    ConfigFileName = filePath,
                    State = GlobalEnumerations.ScannerObjectStates.FileNotFound
                };
            }

            string extension = Path.GetExtension(filePath);
            if(extension==null)
            {
                return new Scanner("", "", "")
                {
                    ConfigFileName = filePath,
                    State = GlobalEnumerations.ScannerObjectStates.FileCorrupt
                };
            }
            // The extension test ignores case, so "a.StgCfg" and "a.STGCFG" both select the SFD
            // loader. Any other extension is treated as a regular configuration file.
            isSfdConfig = (extension.ToUpper() == ".STGCFG");

            // The file is validated as the type chosen by its extension. For example, a ".stgcfg"
            // file is checked as SFDCONFIG, and failing that check yields FileCorrupt.
            if (IsValidFile(filePath, isSfdConfig ? GlobalEnumerations.FileTypes.SFDCONFIG : GlobalEnumerations.FileTypes.CONFIG) == GlobalEnumerations.IOReturnCodes.SUCCESS)
            {
                // The compatibility check runs only when requested. Only the
                // BBCVERSIONINCOMPATIBLEWITHTHEAPPLICATION result stops the load, and every other
                // result continues.
                if (validateConfigVersion)
                {
                    ApplicationManager appManagerInstance = GetManager();
                    if (appManagerInstance.CheckConfigurationCompatibility(filePath) == GlobalEnumerations.IOReturnCodes.BBCVERSIONINCOMPATIBLEWITHTHEAPPLICATION)
                    {
                        return new Scanner("", "", "") 
                        { 
                            ConfigFileName = filePath, 
                            State = GlobalEnumerations.ScannerObjectStates.BBCFileVersionIncompatible
                        };
                    }
                }
                if ( !isSfdConfig)
                {
                    return GetScannerFromConfigurationFile(filePath,updateRecentFilelist);
                }
                else
                {
                    return GetScannerFromSFDConfig(filePath, updateRecentFilelist);
                }
            }
            else
            {
                return new Scanner("", "", "") 
                { 
                    ConfigFileName = filePath,
                    State = GlobalEnumerations.ScannerObjectStates.FileCorrupt 
                };
            }
        }

        /// <summary>
        /// Rebuilds a Scanner from an XML configuration file on top of the plug-in template named
        /// in its metadata. A missing required metadata node makes SelectSingleNode return null,
        /// and the resulting exception ends in the FileCorrupt result at the bottom.
        /// </summary>
        private Scanner GetScannerFromConfigurationFile(string filePath, bool updateRecentFilelist)
        {
            try
            {
                XmlDocument scannerConfig = new XmlDocument();
                // With no resolver, loading does not fetch external DTDs or entities that the file
                // refers to.
                scannerConfig.XmlResolver = null;
                scannerConfig.Load(filePath);
                XmlElement root = scannerConfig.DocumentElement;
                string scannerPlugin = root.SelectSingleNode("metadata/plug-in").InnerText;
                ScannerPlugInVersion scannerPlugInObject;
                // GetPlugin gives both a state and a plug-in object. A null object means the
                // plug-in is unknown locally, and an object whose IsAvailable is false means the
                // plug-in is known but cannot be used.
                GlobalEnumerations.PluginStates pluginState = GetPlugin(scannerPlugin, out scannerPlugInObject);

                //If plug-in file is not available
                if (scannerPlugInObject == null)
                {
                    return new Scanner
                    {
                        Model = root.SelectSingleNode("metadata/models/model").InnerText,
                        State = GlobalEnumerations.ScannerObjectStates.UnknownScanner
                    };
                }

                //If plug-in is not loaded
                if (scannerPlugInObject.IsAvailable == false)
                {
                    Scanner tempScanner = new Scanner();
                    // Only a NEWLYINTRODUCED plug-in state is reported as NewlyIntroduced. Every
                    // other unavailable plug-in is reported as UnknownScanner. Both results keep
                    // the model name for display.
                    if (pluginState == GlobalEnumerations.PluginStates.NEWLYINTRODUCED)
                    {
                        tempScanner.Model = root.SelectSingleNode("metadata/models/model").InnerText;
                        tempScanner.State = GlobalEnumerations.ScannerObjectStates.NewlyIntroduced;
                        return tempScanner;
                    }
                    else
                    {
                        tempScanner.Model = root.SelectSingleNode("metadata/models/model").InnerText;
                        tempScanner.State = GlobalEnumerations.ScannerObjectStates.UnknownScanner;
                        return tempScanner;
                    }
                }

                //Plugin given in config file is available in plugin file.
                Scanner tScanner;
                // Only DEPRECATED, AVAILABLE and COOKOFF plug-ins produce a usable template. The
                // state is copied onto the scanner so callers can still tell these three apart.
                switch (pluginState)
                {
                    case GlobalEnumerations.PluginStates.DEPRECATED:
                    case GlobalEnumerations.PluginStates.AVAILABLE:
                    case GlobalEnumerations.PluginStates.COOKOFF:
                        tScanner = GetScanner(scannerPlugInObject);
                        tScanner.PluginState = pluginState;

                        break;
                    case GlobalEnumerations.PluginStates.NEWLYINTRODUCED:
                        {
                            return new Scanner
                            {
                                State = GlobalEnumerations.ScannerObjectStates.NewlyIntroduced
                            };
                        }
                    default:
                        return new Scanner
                        {
                            State = GlobalEnumerations.ScannerObjectStates.UnknownScanner
                        };
                }

                tScanner.ConfigName = root.SelectSingleNode("metadata/config-name").InnerText;
                tScanner.ConfigFileVersion = root.SelectSingleNode("metadata/config-version").InnerText;
                tScanner.Notes = root.SelectSingleNode("metadata/config-notes").InnerText;
                tScanner.Model = root.SelectSingleNode("metadata/models/model").InnerText;
                tScanner.ConfigFileName = filePath;
                try
                {
                    // If the file's timestamp cannot be read, DateTime.MinValue is used instead of
                    // failing the load.
                    tScanner.ConfigFileModifiedDate = (new FileInfo(filePath)).LastWriteTime;
                }
                catch (System.Exception)
                {
                    tScanner.ConfigFileModifiedDate = DateTime.MinValue;
                }

                tScanner.ConfigFileVersion = root.SelectSingleNode("metadata/config-version").InnerText;

                // Only IDs that the plug-in template defines are applied, and unknown IDs are
                // skipped without notice. For flag parameters (ValueType "F"), "true" in any case
                // becomes "1" and every other text becomes "0". For example, "True" gives "1" and
                // "yes" gives "0".
                foreach (XmlNode node in root.SelectNodes("attrib_list/*"))
                {
                    if (tScanner.RawParameterDictionary.ContainsKey(node.SelectSingleNode("id").InnerText))
                    {
                        if (tScanner.RawParameterDictionary[node.SelectSingleNode("id").InnerText].ValueType == "F")
                        {
                            tScanner.RawParameterDictionary[node.SelectSingleNode("id").InnerText].SetCurrentValue((node.SelectSingleNode("value").InnerText.ToLower() == "true") ? "1" : "0");
                        }
                        else
                        {
                            tScanner.RawParameterDictionary[node.SelectSingleNode("id").InnerText].SetCurrentValue(node.SelectSingleNode("value").InnerText);
                            // ID "1755" also rebuilds the selected decode-image codes from its
                            // value. This happens only in the non-flag branch.
                            if (node.SelectSingleNode("id").InnerText == "1755")
                            {
                                string selectedCodeIDval = node.SelectSingleNode("value").InnerText;
                                SetSDISelectedCodes(tScanner, selectedCodeIDval);
                            }
                        }
                    }
                }

                // This runs after the attribute list, so a display-adf-buffer element overrides
                // any "392" value that the list set.
                if (root.SelectSingleNode("display-adf-buffer") != null &&
                    tScanner.RawParameterDictionary.ContainsKey("392"))
                {
                    tScanner.RawParameterDictionary["392"].SetCurrentValue(root.SelectSingleNode("display-adf-buffer").InnerText);
                }

                // Extended attributes follow the same rules: only known IDs are applied, and flag
                // values are mapped to "1" or "0". They have no special handling for "1755".
                foreach (XmlNode node in root.SelectNodes("extended_attrib_list/*"))
                {
                    if (tScanner.RawParameterDictionary.ContainsKey(node.SelectSingleNode("id").InnerText))
                    {
                        if (tScanner.RawParameterDictionary[node.SelectSingleNode("id").InnerText].ValueType == "F")
                        {
                            tScanner.RawParameterDictionary[node.SelectSingleNode("id").InnerText].SetCurrentValue((node.SelectSingleNode("value").InnerText.ToLower() == "true") ? "1" : "0");
                        }
                        else
                        {
                            tScanner.RawParameterDictionary[node.SelectSingleNode("id").InnerText].SetCurrentValue(node.SelectSingleNode("value").InnerText);
                        }
                    }
                }
                // Unlike the live path, the file path decodes synapse data only from the
                // dictionary, never from a raw buffer.
                if (tScanner.RawParameterDictionary.ContainsKey("135"))
                {
                    DecodeSynapseBuffer(tScanner, string.Empty);
                }
                try
                {
                    if (tScanner.RawParameterDictionary.ContainsKey("392") || tScanner.RawParameterDictionary.ContainsKey("235"))
                    {
                        processADF(tScanner);
                        if (tScanner.RawParameterDictionary.ContainsKey("392"))
                        {
                            // Saved rule names are handed out in the order the dictionary
                            // enumerates its rule sets and rules. The index moves only when a name
                            // is used, so with three rules and two names the third rule is named
                            // Untitled.
                            Dictionary<int, ADFRuleSet> ruleSetssDict = tScanner.ADFParameterCat.RuleSets;
                            XmlNodeList ruleNameNodeList = root.SelectNodes("rule-names/*");
                            int i = 0;
                            foreach (ADFRuleSet adfRuleSet in ruleSetssDict.Values)
                            {
                                foreach (ADFRule rule in adfRuleSet.Rules)
                                {
                                    if (i < ruleNameNodeList.Count)
                                    {
                                        rule.Name = ruleNameNodeList[i].InnerText;
                                        i++;
                                    }
                                    else { rule.Name = Properties.NGApplicationManagerRes.Untitled; }
                                }
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                    tScanner.State = GlobalEnumerations.ScannerObjectStates.ADFProcessingError;
                }
                try
                {
                    // DLP rules receive their names from dlp-rule-names in the same way. Rules
                    // beyond the saved names are named Untitled, and a failure is reported as
                    // ADFProcessingError.
                    if (tScanner.RawParameterDictionary.ContainsKey("646"))
                    {
                        processDLP(tScanner);
                        XmlNodeList ruleNameNodeList = root.SelectNodes("dlp-rule-names/*");
                        int i = 0;
                        foreach (DLParsingRule rule in tScanner.DLParsingParameterCat.Rules)
                        {
                            if (i < ruleNameNodeList.Count)
                            {
                                rule.RuleName = ruleNameNodeList[i].InnerText;
                                i++;
                            }
                            else
                            {
                                rule.RuleName = Properties.NGApplicationManagerRes.Untitled;
                            }                            
                        }
                    }
                }
                catch (System.Exception)
                {
                    tScanner.State = GlobalEnumerations.ScannerObjectStates.ADFProcessingError;
                }

                try
                {
                    if (tScanner.RawParameterDictionary.ContainsKey("834"))
                    {
                        // MDF and UDI data are read only when the scanner supports them and the
                        // file has the matching element. Flexi-script processing is run again only
                        // when the extracted rules are marked undecodable.
                        if (tScanner.IsMDFSupported)
                        {
                            XmlNode multicodenode = root.SelectSingleNode("multicode");

                            if (multicodenode != null)
                            {
                                ExtractMulticodeFromFile(multicodenode, ref tScanner);
                                if (tScanner.MDFParameterCat.UndecodableRulesPresent)
                                {
                                    GetManager().FlexiScriptManagerInstance.Process(tScanner);
                                }
                            }
                        }
                        if (tScanner.IsUDISupported)
                        {
                            XmlNode udinode = root.SelectSingleNode("udi");
                            if (udinode != null)
                            {
                               ExtractUdiFromFile(udinode, ref tScanner);
                                if (tScanner.UdiParameterCat.UndecodableRulesPresent)
                                {
                                    GetManager().FlexiScriptManagerInstance.Process(tScanner);
                                }
                            }
                        }
                    }
                   
                }
                catch (System.Exception)
                {
                    tScanner.State = GlobalEnumerations.ScannerObjectStates.MDFProcessingError;
                }

                // The absolute path expects the root element to be named scannerconfig. An option
                // without an id attribute throws inside the loop, and the load then ends as
                // FileCorrupt.
                if (root.SelectSingleNode("/scannerconfig/metadata/config-options") != null)
                {
                    foreach (XmlNode node in root.SelectNodes("/scannerconfig/metadata/config-options/child::*"))
                    {
                        if (tScanner.ConfigOptionsDictionary.ContainsKey(node.Attributes["id"].Value))
                        {
                            tScanner.ConfigOptionsDictionary[node.Attributes["id"].Value].SetCurrentValue(node.InnerXml);
                        }
                        else if (node.Attributes["id"].Value == "100305" && tScanner.ConfigOptionsDictionary.ContainsKey("100306"))
                        {
                            if (node.InnerXml == "0")
                            {
                                tScanner.ConfigOptionsDictionary["100306"].SetCurrentValue("0");
                            }
                            else if (tScanner.IsBluetoothScanner)
                            {
                                tScanner.ConfigOptionsDictionary["100306"].SetCurrentValue("1");
                            }
                            else
                            {
                                tScanner.ConfigOptionsDictionary["100306"].SetCurrentValue("2");
                            }
                        }
                    }
                }

                // A failure while updating the recent-file list is ignored so that it cannot fail
                // an otherwise good load. The entry records the file's last access time.
                if (updateRecentFilelist)
                {
                    try
                    {
                        Resources.UpdateRecentFileList(new FileItem(GlobalEnumerations.FileTypes.CONFIG, tScanner.ConfigName, tScanner.ConfigFileVersion, filePath, tScanner.Family, File.GetLastAccessTime(filePath)));
                    }
                    catch (System.Exception)
                    {

                    }
                }

                // Cleared last so the freshly loaded configuration counts as the baseline for
                // later cable edits.
                tScanner.IsCableSettingChanged = false;
                return tScanner;
            }
            catch (BufferDecodingFailedException)
            {
                // The specific decoding failure is caught first so that it reports ReadDataError
                // rather than FileCorrupt.
                return new Scanner { State = GlobalEnumerations.ScannerObjectStates.ReadDataError };
            }
            catch (Exception)
            {
                return new Scanner("", "", "")
                {
                    ConfigFileName = filePath,
                    State = GlobalEnumerations.ScannerObjectStates.FileCorrupt
                };
            }
        }
        #endregion

        #region General Methods
       
        /// <summary>
        /// Returns the plug-in, firmware and multicode header details of a configuration file. The
        /// result is null for a missing file and an empty dictionary for an invalid one. It is
        /// partly filled when a later read throws, for example holding only PlugIn when the
        /// firmware node is absent.
        /// </summary>
        public Dictionary<GlobalEnumerations.IncompatibleMDFInfo, string> GetIncompatibleMDFData(string FilePath)
        {
            Dictionary<GlobalEnumerations.IncompatibleMDFInfo, string> MDFData = new Dictionary<GlobalEnumerations.IncompatibleMDFInfo, string>();
            try
            {
                if (!File.Exists(FilePath))
                {
                    return null;
                }
                
                if (IsValidFile(FilePath, GlobalEnumerations.FileTypes.CONFIG) == GlobalEnumerations.IOReturnCodes.SUCCESS)
                {                    
                    XmlDocument scannerConfig = new XmlDocument();
                    scannerConfig.XmlResolver = null;
                    scannerConfig.Load(FilePath);

                    XmlElement root = scannerConfig.DocumentElement;
                    
                    MDFData.Add(GlobalEnumerations.IncompatibleMDFInfo.PlugIn, root.SelectSingleNode("metadata/plug-in").InnerText);
                    MDFData.Add(GlobalEnumerations.IncompatibleMDFInfo.Firmware, root.SelectSingleNode("metadata/firmware").InnerText);

                    XmlNode multicodenode = root.SelectSingleNode("multicode");
                    if (multicodenode != null)
                    {   
                        // The multicode element must carry version, engine and code attributes. A
                        // missing one throws, and only the entries added up to that point are
                        // returned.
                        if (multicodenode.Attributes != null)
                        {
                            MDFData.Add(GlobalEnumerations.IncompatibleMDFInfo.MDFVersion, multicodenode.Attributes["version"].Value);
                            MDFData.Add(GlobalEnumerations.IncompatibleMDFInfo.MDFEngine, multicodenode.Attributes["engine"].Value);
                            MDFData.Add(GlobalEnumerations.IncompatibleMDFInfo.MDFCode, multicodenode.Attributes["code"].Value);
                        }
                    }
                }
                return MDFData;
            }
            catch (Exception)
            {
                return MDFData;
            }
        }
        #endregion

        #region Scanner Class Helper Methods

        /// <summary>
        /// Gets the scanner.
        /// </summary>
        /// <param name="Model">The model.</param>
        /// <returns></returns>
        public ScannerModel GetScannerModel(string Model)
        {
            // The base model is the text before the first dash or, when there is no dash, the
            // first six characters. For example, "ABC12-XY" gives "ABC12", "ABCDEFGH" gives
            // "ABCDEF", and "AB" stays "AB". A null model throws.
            if (Model.IndexOf('-') < 0)
            {
                if (Model.Length < 6)
                {
                    return new ScannerModel(Model, Model);
                }
                return new ScannerModel(Model.Substring(0, 6), Model);
            }
            return new ScannerModel(Model.Substring(0, Model.IndexOf('-')), Model);
        }

        /// <summary>
        /// Finds the local plug-in version whose FullNameEx equals the given name exactly,
        /// searching only plug-ins of the model before the first dash. A name without a dash, no
        /// match or an exception all give an unavailable version with an empty Family.
        /// </summary>
        public ScannerPlugInVersion GetScannerPluginVersion(string PluginName)
        {
            try
            {
                ScannerPlugInVersion tScannerPlugInversion = new ScannerPlugInVersion();
                if (PluginName.IndexOf('-') == -1)
                {
                    tScannerPlugInversion.IsAvailable = false;
                    tScannerPlugInversion.Family = "";
                    return tScannerPlugInversion;
                }
                string model = PluginName.Substring(0, PluginName.IndexOf('-'));
                
                foreach (ScannerPlugIn scannerPlugIn in pluginManager.GetLocalPluginListByModel(model))
                {
                    foreach (ScannerPlugInVersion scannerPlugInVersion in scannerPlugIn.ScannerPlugInVersionList.Values)
                    {
                        if (scannerPlugInVersion.FullNameEx == PluginName)
                        {
                            return scannerPlugInVersion;
                        }
                    }
                }
                tScannerPlugInversion.IsAvailable = false;
                tScannerPlugInversion.Family = "";
                return tScannerPlugInversion;
            }
            catch (Exception)
            {
                return new ScannerPlugInVersion { IsAvailable = false, Family = "" };
            }
        }
  
        /// <summary>
        /// Delegates with an empty combined firmware, so the lookup is by model and firmware only.
        /// </summary>
        public ScannerPlugInVersion GetScannerPluginVersion(string Model,string Firmware)
        {
            return GetScannerPluginVersion(Model,Firmware,"");
        }

        /// <summary>
        /// Chooses a plug-in for a primary model and firmware that also covers a secondary device.
        /// The first pass needs the secondary model and the secondary firmware among the latest
        /// plug-in's firmware components. The second pass, used only when the first finds nothing,
        /// needs just the secondary model.
        /// </summary>
        public ScannerPlugInVersion GetCombinedScannerPluginVersion(string Model,string Firmware,string CombinedFirmware,string SecondaryModel,string SecondaryFirmware,int BluetoothState)
        {
            ScannerPlugInVersion tScannerPlugInVersion=new ScannerPlugInVersion();
            bool bMatchFound = false;
            try
            {
                List<NGSolutionGlobals.ScannerPlugIn> scannerPluginModelList = pluginManager.GetLocalPluginListByModelFirmware(Model.Trim(), Firmware.Trim());
                List<NGSolutionGlobals.ScannerPlugIn> secondaryPluginModelList = pluginManager.GetLocalPluginListByModelFirmware(SecondaryModel.Trim(), SecondaryFirmware.Trim());

                foreach (var pluginEntry in scannerPluginModelList)
                {
                    if (pluginEntry.Models.Contains(SecondaryModel.Trim()) && pluginEntry.LatestPlugIn.FirmwareComponents.Values.Contains(SecondaryFirmware.Trim()))
                    {
                        tScannerPlugInVersion = pluginEntry.LatestPlugIn;
                        bMatchFound = true;
                        break;
                    }
                }

                if (!bMatchFound)
                {
                    foreach (var pluginEntry in scannerPluginModelList)
                    {
                        if (pluginEntry.Models.Contains(SecondaryModel.Trim()))
                        {
                            tScannerPlugInVersion = pluginEntry.LatestPlugIn;
                            bMatchFound = true;
                            break;
                        }
                    }
                }

                if (bMatchFound)
                {
                    pluginManager.FillCapabilities(tScannerPlugInVersion);
                    // After capabilities are filled in, any download method other than SPCI is
                    // turned off (set to NA) when the plug-in's download driver version is lower
                    // than RSMDriverVersion. An SPCI capability is never changed by this rule.
                    if (tScannerPlugInVersion.FirmwareDownloadCapability != GlobalEnumerations.FirmwareDownloadCapabilities.SPCI && tScannerPlugInVersion.FirmwareDownloadDriverVersion < RSMDriverVersion)
                        tScannerPlugInVersion.FirmwareDownloadCapability = GlobalEnumerations.FirmwareDownloadCapabilities.NA;

                    return tScannerPlugInVersion;
                }
                else
                {
                    // With no match, an unavailable placeholder keeps both models and stores the
                    // secondary firmware under an empty key. Name and Family are split at the
                    // first dash, so "ABC-12" gives Family "ABC" and Name "12". A model starting
                    // with a dash, or without one, keeps the whole model as Name.
                    ScannerPlugInVersion scannerPlug = new ScannerPlugInVersion();
                    scannerPlug.Models.Add(Model);
                    scannerPlug.Models.Add(SecondaryModel); 
                    scannerPlug.Firmware = Firmware;
                    scannerPlug.FirmwareComponents.Add("", SecondaryFirmware);
                    scannerPlug.IsAvailable = false;
                    if (Model.IndexOf("-") > 0)
                    {
                        try
                        {
                            scannerPlug.Name = Model.Substring(Model.IndexOf("-") + 1);
                            scannerPlug.Family = Model.Substring(0, Model.IndexOf("-"));
                        }
                        catch
                        {
                            scannerPlug.Name = Model;
                            scannerPlug.Family = "";
                        }
                    }
                    else
                    {
                        scannerPlug.Name = Model;
                        scannerPlug.Family = "";
                    }
                    return scannerPlug;
                }
            }
            catch
            {
                // The exception fallback keeps the same models and firmware as the no-match
                // placeholder, but always uses the whole model as Name.
                return new ScannerPlugInVersion { Models = {Model,SecondaryModel }, Firmware = Firmware, FirmwareComponents = { { "", SecondaryFirmware } }, Name = Model, IsAvailable = false, Family = "" };
            }

        }
       
        /// <summary>
        /// Returns the first local plug-in version for the model pair that has a CFE file and whose
        /// filled-in capability is CFE or COMBINEDCFE, and marks it available. FillCapabilities is
        /// called on every version with a CFE file that is checked before a match is found.
        /// </summary>
        public ScannerPlugInVersion GetLatestCombinedScannerPluginVersion(string Model, string SecondaryModel)
        {
            try
            {
                List<ScannerPlugIn> retVal = pluginManager.GetLocalPluginListByModels(Model, SecondaryModel);
                if (retVal.Count > 0)
                {
                    foreach (ScannerPlugIn scannerPlugIn in retVal)
                    {
                        foreach (ScannerPlugInVersion scannerPlugInVersion in scannerPlugIn.ScannerPlugInVersionList.Values)
                        {
                            if (scannerPlugInVersion.FilePaths.ContainsKey(GlobalEnumerations.ScannerPluginFileTypes.CFE))
                            {
                                pluginManager.FillCapabilities(scannerPlugInVersion);
                                if (scannerPlugInVersion.FirmwareDownloadCapability == GlobalEnumerations.FirmwareDownloadCapabilities.CFE || scannerPlugInVersion.FirmwareDownloadCapability == GlobalEnumerations.FirmwareDownloadCapabilities.COMBINEDCFE)
                                {
                                    scannerPlugInVersion.IsAvailable = true;
                                    return scannerPlugInVersion;
                                }
                            }
                        }
                    }
                    return new ScannerPlugInVersion { IsAvailable = false };
                }
                else
                {
                    return new ScannerPlugInVersion { IsAvailable = false };
                }
            }
            catch (Exception)
            {
                return new ScannerPlugInVersion { IsAvailable = false };
            }
        }

        /// <summary>
        /// Takes the latest version of the first plug-in returned for the model and firmware, so
        /// the choice depends on the order in which the plug-in manager lists them. The same
        /// driver-version rule can set the download capability to NA.
        /// </summary>
        public ScannerPlugInVersion GetScannerPluginVersion(string Model, string Firmware, string CombinedFirmware)
        {
            CombinedFirmware = "";
            try
            {
                List<ScannerPlugIn> retVal = pluginManager.GetLocalPluginListByModelFirmware(Model.Trim(), Firmware.Trim());
                if (retVal.Count > 0)
                {
                    ScannerPlugInVersion plugIn = retVal[0].LatestPlugIn;
                    pluginManager.FillCapabilities(plugIn);
                    if (plugIn.FirmwareDownloadCapability != GlobalEnumerations.FirmwareDownloadCapabilities.SPCI && plugIn.FirmwareDownloadDriverVersion < RSMDriverVersion)
                        plugIn.FirmwareDownloadCapability = GlobalEnumerations.FirmwareDownloadCapabilities.NA;
                    return plugIn;
                }
                else
                {
                    // When nothing matches, an unavailable placeholder is built, splitting Name
                    // and Family at the first dash as in the combined lookup.
                    ScannerPlugInVersion scannerPlug = new ScannerPlugInVersion();
                    scannerPlug.Models.Add(Model);
                    scannerPlug.Firmware = Firmware;
                    scannerPlug.IsAvailable = false;
                    if (Model.IndexOf("-") > 0)
                    {
                        try
                        {
                            scannerPlug.Name = Model.Substring(Model.IndexOf("-") + 1);
                            scannerPlug.Family = Model.Substring(0, Model.IndexOf("-"));
                        }
                        catch
                        {
                            scannerPlug.Name = Model;
                            scannerPlug.Family = "";
                        }
                    }
                    else
                    {
                        scannerPlug.Name = Model;
                        scannerPlug.Family = "";
                    }
                    return scannerPlug;
                }
            }
            catch
            {
                return new ScannerPlugInVersion { Models = { Model }, Firmware = Firmware, Name = Model, IsAvailable = false, Family = "" };
            }
        }

        /// <summary>
        /// Works like the three-argument lookup, except the candidate list is first filtered
        /// through GetPluginListforDirectBTScanners before the first entry is taken.
        /// </summary>
        public ScannerPlugInVersion GetScannerPluginVersionForDirectBTScanner(string Model, string Firmware, string CombinedFirmware)
        {
            CombinedFirmware = "";
            try
            {  
                    List<ScannerPlugIn> retVal = pluginManager.GetLocalPluginListByModelFirmware(Model.Trim(), Firmware.Trim());       
                    retVal = GetPluginListforDirectBTScanners(retVal);
                    if (retVal.Count > 0)
                    {
                        ScannerPlugInVersion plugIn = retVal[0].LatestPlugIn;
                        pluginManager.FillCapabilities(plugIn);
                        if (plugIn.FirmwareDownloadCapability != GlobalEnumerations.FirmwareDownloadCapabilities.SPCI && plugIn.FirmwareDownloadDriverVersion < RSMDriverVersion)
                            plugIn.FirmwareDownloadCapability = GlobalEnumerations.FirmwareDownloadCapabilities.NA;
                        return plugIn;
                    }
                    else
                    {
                        ScannerPlugInVersion scannerPlug = new ScannerPlugInVersion();
                        scannerPlug.Models.Add(Model);
                        scannerPlug.Firmware = Firmware;
                        scannerPlug.IsAvailable = false;
                        if (Model.IndexOf("-") > 0)
                        {
                            try
                            {
                                scannerPlug.Name = Model.Substring(Model.IndexOf("-") + 1);
                                scannerPlug.Family = Model.Substring(0, Model.IndexOf("-"));
                            }
                            catch
                            {
                                scannerPlug.Name = Model;
                                scannerPlug.Family = "";
                            }
                        }
                        else
                        {
                            scannerPlug.Name = Model;
                            scannerPlug.Family = "";
                        }
                        return scannerPlug;
                    }
            
            }
            catch
            {
                return new ScannerPlugInVersion { Models = { Model }, Firmware = Firmware, Name = Model, IsAvailable = false, Family = "" };
            }
        }

        /// <summary>
        /// Looks up plug-ins by the connected scanner's firmware. If there is no exact match and
        /// the firmware has at least eight characters, the lookup is repeated with only its first
        /// five. For example, "ABCDE123" is retried as "ABCDE", and that result is returned even
        /// when it is empty.
        /// </summary>
        public List<ScannerPlugIn> GetSPCIPluginList(SPCIScanner ConnectedScanner)
        {
            try
            {
                List<ScannerPlugIn> tPluginList = pluginManager.GetLocalPluginListByFirmware(ConnectedScanner.Firmware);

                if (tPluginList.Count == 0 && ConnectedScanner.Firmware.Length >= 8)
                {
                    return pluginManager.GetLocalPluginListByFirmware(ConnectedScanner.Firmware.Substring(0, 5));
                }
                return tPluginList;
                
            }
            catch (Exception)
            {
                // Any exception, such as a null firmware string, gives an empty list so callers
                // can iterate the result without a null check.
                return new List<ScannerPlugIn>();
            }
        }

        #endregion
    }
}
