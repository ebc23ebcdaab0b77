/*
 * Manages scanner configurations and firmware. It compares firmware strings, loads attribute-list
 * XML into a scanner's parameters, checks whether a file can be read or written, and saves a
 * scanner's configuration as an XML file. The one-argument SaveScannerConfiguration builds a
 * timestamped temporary path and hands it to the path overload. That overload assembles the
 * document from scanner metadata, rule sections and raw parameters through
 * AppendParameterToConfig, checks the target with GetFileStatus, writes the file and then stamps
 * it with Validator.AddSelfHash. readAttribList works in the other direction, copying values from
 * an attribute list into the scanner and setting its State to OK or ERROR. CompareFirmware relies
 * on GetFirmwareKeyLen8 when the strings are eight characters long.
 */
namespace NGApplicationManager {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Xml;
    using System.Drawing;
    using System.Windows.Documents;
    using NGSolutionGlobals;
    using System.IO;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using static NGSolutionGlobals.GlobalEnumerations;
    using System.Windows.Forms;
    using NGValidator;
    using NGMDFCodec;
    using NGADFMachine;

    /// <summary>
    /// Class responsible for managing user application functions
    /// </summary>
    public partial class ApplicationManager : ISFDApplicationManagerHelper, IScannerDataProvider {
        #region ISFDApplicationManagerHelper Members

        /// <summary>
        /// Reports how Firmware1 stands against Firmware2 after both are trimmed and upper-cased:
        /// OLDER when Firmware1 sorts first, NEWER when it sorts later, and OK when they are equal.
        /// Only matching lengths of 8 or 16 to 18 characters can be compared; any other length, or
        /// a mismatched length, gives INVALID_FIRMWARE_INPUT.
        /// </summary>
        public GlobalEnumerations.FirmwareCompareReturnCodes CompareFirmware(string Firmware1, string Firmware2) {
            string objTempFirmware1 = Firmware1.Trim().ToUpper();
            string objTempFirmware2 = Firmware2.Trim().ToUpper();
            // Identical strings return OK before any length rules apply, so two equal strings of
            // any length count as matching.
            if (objTempFirmware1 == objTempFirmware2) {
                return FirmwareCompareReturnCodes.OK;
            } else if (objTempFirmware1.Length != objTempFirmware2.Length) {
                return FirmwareCompareReturnCodes.INVALID_FIRMWARE_INPUT;
            } else if (objTempFirmware1.Length == 8) {
                // For eight-character strings the first five characters must agree, or the two are
                // treated as unrelated firmware.
                if (objTempFirmware1.Substring(0, 5) != objTempFirmware2.Substring(0, 5)) {
                    return FirmwareCompareReturnCodes.INVALID_FIRMWARE_INPUT;
                } else {
                    // Each string is reduced to its tail key so that only the last characters
                    // decide the order. For example, "AAAAAB12" becomes "12" and "AAAAAB13"
                    // becomes "13", so the call returns OLDER_FIRMWARE_DETECTED.
                    objTempFirmware1 = GetFirmwareKeyLen8(objTempFirmware1);
                    objTempFirmware2 = GetFirmwareKeyLen8(objTempFirmware2);
                    // string.Compare(string, string) is a culture-sensitive comparison. A negative
                    // result means Firmware1 sorts before Firmware2.
                    int intResult = string.Compare(objTempFirmware1, objTempFirmware2);
                    if (intResult < 0) {
                        return FirmwareCompareReturnCodes.OLDER_FIRMWARE_DETECTED;
                    } else if (intResult > 0) {
                        return FirmwareCompareReturnCodes.NEWER_FIRMWARE_DETECTED;
                    } else {
                        return FirmwareCompareReturnCodes.OK;
                    }
                }
            } else if (objTempFirmware1.Length >= 16 && objTempFirmware1.Length <= 18) {
                // For 16 to 18 characters, indices 1 to 4 must match. Index 0 and indices 5 to 8
                // play no part in the result.
                if (objTempFirmware1.Substring(1, 4) != objTempFirmware2.Substring(1, 4)) {
                    return FirmwareCompareReturnCodes.INVALID_FIRMWARE_INPUT;
                } else {
                    // Only the seven characters at indices 9 to 15 are compared, so anything past
                    // index 15 in 17- or 18-character strings is ignored. The minimum length of 16
                    // keeps this Substring in range, and the earlier length check makes it hold
                    // for both strings.
                    int intResult = string.Compare(objTempFirmware1.Substring(9, 7), objTempFirmware2.Substring(9, 7));

                    if (intResult < 0) {
                        return FirmwareCompareReturnCodes.OLDER_FIRMWARE_DETECTED;
                    } else if (intResult > 0) {
                        return FirmwareCompareReturnCodes.NEWER_FIRMWARE_DETECTED;
                    } else {
                        return FirmwareCompareReturnCodes.OK;
                    }
                }
            } else {
                return FirmwareCompareReturnCodes.INVALID_FIRMWARE_INPUT;
            }
        }

        /// <summary>
        /// Returns the "value" child text of the first "attribute" element whose "id" child equals
        /// parameterID. Only direct children of the document's first node are searched. If that
        /// node is an XML declaration it has no children, so the result is empty. Malformed XML or
        /// a missing id or value child is caught, and the method returns an empty string. That
        /// result looks the same as an attribute whose value really is empty.
        /// </summary>
        private string getAttributeValue(string configXML, string parameterID) {
            try {
                XmlDocument doc = new XmlDocument();
                doc.InnerXml = configXML;
                for (int i = 0; i < doc.FirstChild.ChildNodes.Count; i++) {
                    if (doc.FirstChild.ChildNodes[i].Name == "attribute") {
                        string id = doc.FirstChild.ChildNodes[i]["id"].InnerText;
                        if (parameterID == id) {
                            return doc.FirstChild.ChildNodes[i]["value"].InnerText;
                        }
                    }
                }
                return string.Empty;
            } catch {
                return string.Empty;
            }
        }

       
        /// <summary>
        /// Passes a size of 0. A new file then needs no free space, and an existing file only needs
        /// free space plus its own length to be above zero.
        /// </summary>
        private GlobalEnumerations.IOReturnCodes GetFileStatus(string FilePath, Boolean Write) {
            return GetFileStatus(FilePath, Write, 0.0);
        }
        
        /// <summary>
        /// Works out whether FilePath can be read (Write false) or replaced (Write true), where
        /// Size is the number of bytes the write will need. The checks run from cheap to costly:
        /// path characters, existence, the read-only attribute, opening the file for read and
        /// write, a lock test, and finally free space on the drive.
        /// </summary>
        private GlobalEnumerations.IOReturnCodes GetFileStatus(string FilePath, Boolean Write, double Size) {
            // A path containing invalid characters is reported as FILE_NOT_FOUND rather than
            // throwing later inside File.Exists or FileStream.
            if (FilePath.IndexOfAny(Path.GetInvalidPathChars()) != -1) {
                return IOReturnCodes.FILE_NOT_FOUND;
            }
            if (!File.Exists(FilePath)) {
                if (!Write) {
                    return IOReturnCodes.FILE_NOT_FOUND;
                } else if (Size > 0.0 && !FilePath.StartsWith(@"\\")) {
                    // Available free space will be incorrect on network drives.
                    try {
                        // The first character of the path is taken as the drive letter, so
                        // "C:\x\a.scncfg" checks drive C. Free space must be strictly greater than
                        // Size. Any exception here, for example when the first character is not a
                        // drive letter, is reported as NOT_ENOUGH_SPACE.
                        DriveInfo dInfo = new DriveInfo(FilePath.Substring(0, 1));
                        if (dInfo.AvailableFreeSpace > Size) {
                            return IOReturnCodes.OK;
                        } else {
                            return IOReturnCodes.NOT_ENOUGH_SPACE;
                        }
                    } catch (Exception) {
                        return IOReturnCodes.NOT_ENOUGH_SPACE;
                    }
                } else {
                    // Potential space problem on network drive
                    return IOReturnCodes.OK;
                }
            } else {
                // For reading, an existing file is enough. The write checks below run only when
                // Write is true.
                if (!Write) {
                    return IOReturnCodes.OK;
                } else if ((File.GetAttributes(FilePath) & FileAttributes.ReadOnly) ==
                     FileAttributes.ReadOnly) {
                    return IOReturnCodes.READONLY;
                } else {
                    // Check if file is not handled by outside programs.
                    try {
                        // The file already exists at this point, so OpenOrCreate only opens it. A
                        // sharing violation or access denial while opening for read and write is
                        // reported as READONLY, not FILE_IN_USE.
                        using (FileStream fs =
                        new FileStream(FilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite)) {
                            if (!fs.CanWrite) {
                                return IOReturnCodes.READONLY;
                            }
                        }
                    } catch (Exception) {
                        return IOReturnCodes.READONLY;
                    }
                    try {
                        // Moves the file onto its own path as a lock test. Any exception from the
                        // move is reported as FILE_IN_USE.
                        System.IO.File.Move(FilePath, FilePath);
                    } catch (Exception) {
                        return IOReturnCodes.FILE_IN_USE;
                    }
                }
                // Check for available disk space
                // Available free space will be incorrect on network drives.
                try {
                    // The existing file's length counts as space that will be freed, because the
                    // file is replaced. For example, 1000 bytes free plus a 500-byte file against
                    // a Size of 1200 gives 1500 > 1200, so the result is OK.
                    FileInfo fInfo = new FileInfo(FilePath);
                    DriveInfo dInfo = new DriveInfo(FilePath.Substring(0, 1));
                    if (dInfo.AvailableFreeSpace + fInfo.Length > Size) {
                        return IOReturnCodes.OK;
                    } else {
                        return IOReturnCodes.NOT_ENOUGH_SPACE;
                    }
                } catch (Exception) {
                    return IOReturnCodes.NOT_ENOUGH_SPACE;
                }
            }
        }

        /// <summary>
        /// Builds the sort key for an eight-character firmware string, so it needs at least eight
        /// characters. When index 7 is a digit from 1 to 9, the key is the last two characters, so
        /// "ABCDEF12" gives "12". Otherwise the key is the last character plus "Z", so "ABCDEF1A"
        /// gives "AZ" and "ABCDEF10" gives "0Z".
        /// </summary>
        private string GetFirmwareKeyLen8(string firmware) {
            if ((firmware.Substring(7, 1).ToCharArray())[0] >= '1' &&
                (firmware.Substring(7, 1).ToCharArray())[0] <= '9') {
                firmware = firmware.Substring(6);
            } else {
                firmware = firmware.Substring(7) + "Z";
            }
            return firmware;
        }

        /// <summary>
        /// Copies attribute values from an XML attribute list into the scanner's raw parameters.
        /// Only IDs already in RawParameterDictionary with Permission exactly "R W P" are updated,
        /// and all other entries are skipped. IsRSM picks between two conversion rules for the
        /// values. If a later entry throws, the values already set are kept and State becomes
        /// ERROR.
        /// </summary>
        private void readAttribList(Scanner tempScanner, string attribListResult, bool IsRSM) {
            try {
                XmlDocument doc = new XmlDocument();
                try {
                    doc.InnerXml = attribListResult;
                } catch (Exception) {
                    // An empty string also fails to parse, but it is not treated as an error: the
                    // method returns and leaves the scanner's State unchanged.
                    if (attribListResult == "")
                        return;
                    tempScanner.State = ScannerObjectStates.ERROR;
                    return;
                }
                for (int i = 0; i < doc.FirstChild.ChildNodes.Count; i++) {
                    if (doc.FirstChild.ChildNodes[i].Name == "attribute") {
                        string id = doc.FirstChild.ChildNodes[i]["id"].InnerText;
                        string val = doc.FirstChild.ChildNodes[i]["value"].InnerText;
                        // The datatype child is read for every attribute, even on the non-RSM
                        // path. If it is missing the read throws, and the outer catch sets State
                        // to ERROR.
                        string valType = doc.FirstChild.ChildNodes[i]["datatype"].InnerText;
                        if (tempScanner.RawParameterDictionary.ContainsKey(id)) {
                            Parameter curParam = tempScanner.RawParameterDictionary[id];
                            if (curParam.Permission == "R W P") {
                                if (IsRSM) {
                                    // On the RSM path a value is accepted only when its reported
                                    // datatype matches the parameter's ValueType. A mismatch is
                                    // skipped silently.
                                    if (valType == curParam.ValueType) {
                                        if (curParam.ValueType == "F") {
                                            // Flag values become "1" only for the exact text
                                            // "True". Any other text, including "true", becomes
                                            // "0".
                                            curParam.SetCurrentValue(val == "True" ? "1" : "0");
                                        } else if (curParam.ValueType == "S" && val.Length > 1) {
                                            // Strings longer than one character lose one trailing
                                            // apostrophe or character 0x03. A single-character
                                            // string goes to the plain branch below and is kept as
                                            // it is.
                                            if (val.Substring(val.Length - 1, 1) == "'" ||
                                                val.Substring(val.Length - 1, 1) == Convert.ToString((char)0x03)) {
                                                curParam.SetCurrentValue(val.Substring(0, val.Length - 1));
                                            } else {
                                                curParam.SetCurrentValue(val);
                                            }
                                        } else {
                                            curParam.SetCurrentValue(val);
                                        }
                                    }
                                } else {
                                    // Outside RSM, string parameters are never updated from the
                                    // list.
                                    if (curParam.ValueType != "S") {
                                        if (curParam.ValueType == "A") {
                                            // Short values (fewer than four characters after
                                            // trimming) are read as decimal and rewritten as hex.
                                            // For example, "10" becomes "0x0A" and "300" becomes
                                            // "0x12C". A value that fails to parse leaves temp at
                                            // 0 and becomes "0x00". Longer values such as "0x1F"
                                            // pass through unchanged.
                                            if (val.Trim().Length < 4) {
                                                int temp = 0;
                                                int.TryParse(val, out temp);
                                                val = "0x" + temp.ToString("X2");
                                            }
                                        }

                                        curParam.SetCurrentValue(val);
                                    }
                                }
                            }
                        }
                    }
                }
                // State becomes OK only after every attribute has been processed without an
                // exception.
                tempScanner.State = ScannerObjectStates.OK;
            } catch (Exception) {
                tempScanner.State = ScannerObjectStates.ERROR;
            }
        }

        /// <summary>
        /// Saves to a temporary file named "LC-" plus year, month, day, hour, minute and second
        /// joined by dots, with no zero padding, and returns that path. It returns null when the
        /// save does not report OK or when building the name throws. Two saves within the same
        /// second produce the same name, and the later one replaces the earlier file.
        /// </summary>
        private string SaveScannerConfiguration(Scanner objScanner, GlobalEnumerations.EConfigurationProtocols SaveMode) {
            try {
                string tempFile = Paths.Temp + @"\LC-" + "" + DateTime.Now.Year + "." + DateTime.Now.Month + "." + DateTime.Now.Day + "." + DateTime.Now.Hour + "." + DateTime.Now.Minute + "." + DateTime.Now.Second + ".scncfg";
                if (SaveScannerConfiguration(objScanner, tempFile, SaveMode) == GlobalEnumerations.IOReturnCodes.OK)
                    return tempFile;
                return null;
            } catch (Exception) {
                return null;
            }
        }

        /// <summary>
        /// Returns true when any top-level item in ScannerParameters is a ParameterGroup named
        /// "CABLE" with UIType "CATEGORY", ignoring case. Nested groups are not searched.
        /// </summary>
        private bool CheckCableSupport(Scanner scnobj) {
            for (int i = 0; i < scnobj.ScannerParameters.Count; i++) {
                ParameterGroup pg1 = scnobj.ScannerParameters[i].Item as ParameterGroup;
                if (pg1 != null) {
                    if (pg1.Name.ToUpper() == "CABLE" && pg1.UIType.ToUpper() == "CATEGORY") {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Writes the scanner configuration as XML under a "scannerconfig" root. The root holds
        /// metadata, optional ADF rule names and buffer, DLP rule names, a multicode or UDI
        /// section, "attrib_list" and "extended_attrib_list". The file is written, added to the
        /// recent-file list and self-hashed. Failures come back as IOReturnCodes, not as
        /// exceptions.
        /// </summary>
        private GlobalEnumerations.IOReturnCodes SaveScannerConfiguration(Scanner objScanner, string filePath, GlobalEnumerations.EConfigurationProtocols saveMode) {
            CheckCableSupport(objScanner);
            try {
                XmlDocument objXmlDocument = new XmlDocument();

                // Create a new XML declaration
                XmlDeclaration objXmlDeclaration = objXmlDocument.CreateXmlDeclaration("1.0", null, null);

                // Add a new elements and attributes to the XML declaration
                objXmlDocument.AppendChild(objXmlDeclaration);

                XmlElement objXmlRootElement = objXmlDocument.CreateElement("scannerconfig");

                XmlAttribute objXmlRootNodeAttribute = objXmlDocument.CreateAttribute("version");
                // The root version depends on whether the scanner's model is in the special-model
                // list.
                objXmlRootNodeAttribute.InnerText = ((GetSpecilaConfigScannerModels.Contains(objScanner.Model)) ? GetSpecialConfigFileVersion : GetDefaultConfigFileVersion).ToString();
                objXmlRootElement.Attributes.Append(objXmlRootNodeAttribute);

                // Application version
                XmlAttribute objXmlRootNodeAppVersionAttribute = objXmlDocument.CreateAttribute("app-version");
                // app-version joins the application version number and build number with a dot.
                objXmlRootNodeAppVersionAttribute.InnerText = GetApplicationVersionNumber() + "." + GetApplicationBuildNumber();
                objXmlRootElement.Attributes.Append(objXmlRootNodeAppVersionAttribute);
                
                objXmlDocument.AppendChild(objXmlRootElement);

                XmlElement objXmlConfigCodeElement = objXmlDocument.CreateElement("metadata");
                objXmlRootElement.AppendChild(objXmlConfigCodeElement);

                // Plugin version
                XmlElement PluginVersionElement = objXmlDocument.CreateElement("plug-in");
                PluginVersionElement.InnerText =  objScanner.Plugin.FullNameEx;
                XmlAttribute PluginBuildversionattribute = objXmlDocument.CreateAttribute("build");
                PluginBuildversionattribute.InnerText = objScanner.Plugin.Build.ToString();
                PluginVersionElement.Attributes.Append(PluginBuildversionattribute);

                XmlElement modelArrayElement = objXmlDocument.CreateElement("models");
                foreach (string tempmodel in objScanner.Plugin.Models) {
                    XmlElement modelElement = objXmlDocument.CreateElement("model");
                    modelElement.InnerText = tempmodel;
                    modelArrayElement.AppendChild(modelElement);
                }

                XmlElement newFirmware = objXmlDocument.CreateElement("firmware");
                newFirmware.InnerText = objScanner.Plugin.Firmware;
                
                XmlElement configName = objXmlDocument.CreateElement("config-name");
                configName.InnerText = objScanner.ConfigName;

                XmlElement revision = objXmlDocument.CreateElement("config-version");
                revision.InnerText = objScanner.ConfigFileVersion;

                XmlElement notes = objXmlDocument.CreateElement("config-notes");
                notes.InnerText = objScanner.Notes;

                XmlElement rsmBatchSize = objXmlDocument.CreateElement("rsm-attribute-batch-size");
                rsmBatchSize.InnerText = objScanner.RSMBatchSize;

                XmlElement attrListExceptionList = objXmlDocument.CreateElement("rsm-attribute-exception-list");
                XmlElement rsmBatchDelay = objXmlDocument.CreateElement("rsm-attribute-batch-delay");

                // The exception list starts from the application setting. Scan-tone IDs are
                // appended to it in the parameter loop below, and hex-string IDs are appended
                // before it is written.
                string attributelistexceptionList = Resources.GetSettingNode("/appconfig/settings/preference/rsm-special/rsm-attribute-exception-list");

                RefreshScannerHexBuffers(objScanner);
                string hexattribs = "";

                // Metadata children are appended in this fixed order. The batch delay and the
                // exception list are appended only after the parameter loop, so they always come
                // last within metadata.
                objXmlConfigCodeElement.AppendChild(PluginVersionElement);
                objXmlConfigCodeElement.AppendChild(modelArrayElement);
                objXmlConfigCodeElement.AppendChild(newFirmware);

                objXmlConfigCodeElement.AppendChild(configName);
                objXmlConfigCodeElement.AppendChild(revision);
                objXmlConfigCodeElement.AppendChild(notes);

                objXmlConfigCodeElement.AppendChild(rsmBatchSize);

                XmlElement configOptions = objXmlDocument.CreateElement("config-options");
                // Each configuration option becomes a "parameter" element, with the option's ID as
                // the id attribute and its current value as the text.
                foreach (Parameter p in objScanner.ConfigOptionsDictionary.Values) {
                    XmlElement optionvalue = objXmlDocument.CreateElement("parameter");
                    XmlAttribute optionvalueattribute = objXmlDocument.CreateAttribute("id");
                    optionvalue.InnerText = p.CurrentValue.Value;
                    optionvalueattribute.Value = p.ID;
                    optionvalue.Attributes.Append(optionvalueattribute);
                    configOptions.AppendChild(optionvalue);
                }
                objXmlConfigCodeElement.AppendChild(configOptions);
                // ADF rule names
                if (objScanner.RawParameterDictionary.ContainsKey("392"))
                {                  

                    // Rule names and the display buffer are written only when parameter 392 exists
                    // and the data-formatting setting is RULE_SET or RULE_SET_ENHANCED. Rule names
                    // from every rule set are flattened into one "rule-names" list.
                    if (objScanner.ADFParameterCat.ADFSetting == DataFormattingSettings.RULE_SET ||
                        objScanner.ADFParameterCat.ADFSetting == DataFormattingSettings.RULE_SET_ENHANCED)
                    {
                                  
                    XmlElement ruleNames = objXmlDocument.CreateElement("rule-names");
                    objXmlRootElement.AppendChild(ruleNames);
                    foreach (ADFRuleSet ruleset in objScanner.ADFParameterCat.RuleSets.Values)
                    {
                        foreach (ADFRule rule in ruleset.Rules)
                        {
                            XmlElement ruleName = objXmlDocument.CreateElement("rule-name");
                            ruleName.InnerText = rule.Name;
                            ruleNames.AppendChild(ruleName);
                            ruleName = null;
                        }
                    }
                        
                    //ADFHexEncoding
                    XmlElement hexValues = objXmlDocument.CreateElement("display-adf-buffer");
                    objXmlRootElement.AppendChild(hexValues);
                        try
                        {
                            // Prefers the enhanced buffer built from the current rule sets. If
                            // building it throws, the raw current value of parameter 392 is
                            // written instead.
                            hexValues.InnerText = ADFRuleMachine.Instance.GetADFBuffer(objScanner.ADFParameterCat.RuleSets, ADFBufferType.ENHANCED);
                        }
                        catch (Exception)
                        {
                            hexValues.InnerText = objScanner.RawParameterDictionary["392"].CurrentValue.Value;
                        }
                    }
                }

                // Save DLP Rule names
                if (objScanner.RawParameterDictionary.ContainsKey("646") && objScanner.DLParsingParameterCat.IsSupported) {
                    XmlElement dlpRuleNames = objXmlDocument.CreateElement("dlp-rule-names");
                    objXmlRootElement.AppendChild(dlpRuleNames);
                    foreach (DLParsingRule rule in objScanner.DLParsingParameterCat.Rules) {
                        XmlElement ruleName = objXmlDocument.CreateElement("rule-name");
                        // A DLP rule with a null or empty name is saved under the localized
                        // "Untitled" caption, so every rule keeps a position in the list.
                        ruleName.InnerText = (string.IsNullOrEmpty(rule.RuleName))?Properties.NGApplicationManagerRes.Untitled: rule.RuleName;
                        dlpRuleNames.AppendChild(ruleName);
                        ruleName = null;
                    }
                }
                
                // In effect, the multicode element is written when MDF is supported and either its
                // settings are not default, or the preferred symbol is valid and the UDI category
                // is absent or default. Only when the multicode element is skipped can the UDI
                // element be written instead, so at most one of the two appears.
                if (objScanner.IsMDFSupported && (!objScanner.MDFParameterCat.IsDefault || 
                    (objScanner.MDFParameterCat.PreferredSymbol.IsValid && 
                        (objScanner.UdiParameterCat == null ||
                        (objScanner.MDFParameterCat.PreferredSymbol.IsValid && objScanner.UdiParameterCat != null && objScanner.UdiParameterCat.IsDefault))))) {
                    XmlElement multicodesElement = CreateMulticodeXmlElemnt(objXmlDocument, objScanner.MDFParameterCat);
                    objXmlRootElement.AppendChild(multicodesElement);
                } else if (objScanner.IsUDISupported && objScanner.UdiParameterCat != null && !objScanner.UdiParameterCat.IsDefault) {
                    XmlElement udiElement = CreateUdiXmlElemnt(objXmlDocument, objScanner.UdiParameterCat);
                    objXmlRootElement.AppendChild(udiElement);
                }
                // Save the raw parameters
                XmlElement objXmlAttributesListElement = objXmlDocument.CreateElement("attrib_list");

                // Decoder parameter saving
                XmlElement objXmlExtAttributesListElement = objXmlDocument.CreateElement("extended_attrib_list");

                objXmlRootElement.AppendChild(objXmlAttributesListElement);
                objXmlRootElement.AppendChild(objXmlExtAttributesListElement);

                // Parameters whose path mentions Bluetooth are collected here and appended after
                // all other raw parameters.
                List<Parameter> serialParamList = new List<Parameter>();

                #region Parameter Save Writing to Buffer
                // Parameters 392, 135 and 646 are written first, in that order, ahead of the
                // grouped parameters. The loop below skips them so they are not written twice.
                if (objScanner.RawParameterDictionary.ContainsKey("392")) { 
                    AppendParameterToConfig(objXmlDocument, objXmlAttributesListElement, objScanner.RawParameterDictionary["392"], saveMode);
                }
                if (objScanner.RawParameterDictionary.ContainsKey("135")) { 
                    AppendParameterToConfig(objXmlDocument, objXmlAttributesListElement, objScanner.RawParameterDictionary["135"], saveMode); 
                } else if (saveMode == EConfigurationProtocols.HEX) {
                    Parameter param =  new Parameter();
                    param.ValueType = "A";
                    param.Permission = "R W P";
                    param.ID = "135";
                    param.DataType = "STRING";
                    param.CurrentValue.Value = EncodeSynapseBuffer(objScanner);
                    if (param.CurrentValue.Value.Trim() != "") {
                        AppendParameterToConfig(objXmlDocument, objXmlAttributesListElement, param, saveMode); 
                    }
                }

                if (objScanner.RawParameterDictionary.ContainsKey("646")) {
                    AppendParameterToConfig(objXmlDocument, objXmlAttributesListElement, objScanner.RawParameterDictionary["646"], saveMode); 
                }


                foreach (RawParameterGroup curRawGroup in objScanner.RawParameterGroups.Values) {
                    foreach (Parameter param in curRawGroup.Parameters) {
                        int intTemp = -1;
                        // TryParse sets intTemp to 0 when parsing fails, so a non-numeric ID is
                        // handled like ID 0. Only negative numbers are skipped by the check below.
                        int.TryParse(param.ID, out intTemp);
                        if (intTemp >= 0) {
                            // IDs from 45000 to 49999 go to extended_attrib_list, and everything
                            // else goes to attrib_list.
                            if (intTemp <= 49999 && intTemp >= 45000) {
                                AppendParameterToConfig(objXmlDocument, objXmlExtAttributesListElement, param, saveMode);
                            } else {
                                if (param.UIType == "TONE") {
                                    // Special handling for Scan Tones
                                    if (param.CurrentValue.Value == param.DefaultValue.Value && param.ParaValues.ContainsKey(ScanToneParameterOptions.ERASE_PARAMETER)) {
                                        // Write the erase parameter if it is at default value
                                        Parameter eraseParam = new Parameter();
                                        // The erase parameter takes its ID from the caption of the
                                        // tone's ERASE_PARAMETER option and always has the value
                                        // "1". Its ID is added to the exception list.
                                        eraseParam.ID = param.ParaValues[ScanToneParameterOptions.ERASE_PARAMETER].Caption;
                                        eraseParam.ValueType = "X";
                                        eraseParam.Permission = "R W P";
                                        eraseParam.CurrentValue = new ParameterValue("Erase Scan Tone for " + param.ID, "1"); ;
                                        attributelistexceptionList += "," + eraseParam.ID;
                                        AppendParameterToConfig(objXmlDocument, objXmlAttributesListElement, eraseParam, saveMode);
                                    } else {
                                        // Write the actual scan tone if erase parameter is not matching
                                        AppendParameterToConfig(objXmlDocument, objXmlAttributesListElement, param, saveMode);
                                        // The tone's own ID is added to the exception list when
                                        // its real value is written.
                                        attributelistexceptionList += "," + param.ID;
                                    }
                                } else {
                                    // String parameters, and array parameters with values over 20
                                    // characters, are listed as hex attributes unless already in
                                    // the exception list. Both sides are wrapped in commas so only
                                    // whole IDs match: ID "13" does not match in ",12,135,".
                                    if (param.ValueType == "S" || (param.ValueType=="A" && param.CurrentValue.Value.Length>20)) {
                                        if (!("," + attributelistexceptionList + ",").Contains("," + param.ID + ",")) {
                                            hexattribs += "," + param.ID;
                                        }
                                    }
                                    // The four IDs written outside this loop are skipped here.
                                    // This skip applies only in the branch for ordinary, non-tone,
                                    // non-extended parameters.
                                    switch (param.ID) {
                                        case "135": break;
                                        case "392": break;
                                        case "616": break;
                                        case "646": break;
                                        default:
                                            if (param.AbsolutePath.ToUpper().Contains("BLUETOOTH")) {
                                                serialParamList.Add(param);
                                            } else {
                                                AppendParameterToConfig(objXmlDocument, objXmlAttributesListElement, param, saveMode);
                                            }
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }

                foreach (Parameter param in serialParamList) {
                    AppendParameterToConfig(objXmlDocument, objXmlAttributesListElement, param, saveMode);
                }

                // Parameter 616, when present, is always the last raw parameter written, after the
                // Bluetooth group.
                if (objScanner.RawParameterDictionary.ContainsKey("616")) {
                    AppendParameterToConfig(objXmlDocument, objXmlAttributesListElement, objScanner.RawParameterDictionary["616"], saveMode);
                }
#endregion

                // The batch delay and the exception list go into non-HEX saves only. The delay is
                // added when the scanner family appears in the comma-separated setting and the
                // delay setting is not empty.
                if (saveMode != EConfigurationProtocols.HEX) {
                    if (Resources.GetSettingNode("/appconfig/settings/preference/rsm-special/rsm-batch-delay-families").Split(new char[] { ',' }).Contains(objScanner.Family)) {
                        rsmBatchDelay.InnerText = Resources.GetSettingNode("/appconfig/settings/preference/rsm-special/rsm-attribute-batch-delay");

                        if (rsmBatchDelay.InnerText != "") {                            
                            objXmlConfigCodeElement.AppendChild(rsmBatchDelay);
                        }
                    }
                    if (attributelistexceptionList != "" || hexattribs != "") {
                        // Tone IDs and hex IDs each start with a comma, so one leading comma is
                        // removed. For example, an empty setting, tone ",80" and hex ",200" give
                        // "80,200".
                        attributelistexceptionList += hexattribs;
                        if (attributelistexceptionList.StartsWith(","))
                            attributelistexceptionList = attributelistexceptionList.Substring(1);
                        attrListExceptionList.InnerText = attributelistexceptionList;
                        objXmlConfigCodeElement.AppendChild(attrListExceptionList);
                    }
                }
                //Writing UPC Set Defaults here
                if (objScanner.ConfigOptionsDictionary != null &&
                    objScanner.ConfigOptionsDictionary.ContainsKey("100400") &&
                    objScanner.ConfigOptionsDictionary["100400"].CurrentValue.Value == "1") {
                    Parameter setDefaultParameter = new Parameter();
                    setDefaultParameter.ID = "6001";
                    setDefaultParameter.ValueType = "X";
                    setDefaultParameter.Permission = "R W P";
                    setDefaultParameter.CurrentValue = new ParameterValue(Properties.NGApplicationManagerRes.CustomDefaults, 2.ToString());
                    AppendParameterToConfig(objXmlDocument, objXmlAttributesListElement, setDefaultParameter, saveMode);
                }
                // The space needed is estimated as the character count of the unformatted XML
                // times 1.2. Any status other than OK ends the save before the file is touched.
                IOReturnCodes returnValue = GetFileStatus(filePath, true, objXmlDocument.OuterXml.Length * 1.2);
                if (returnValue != IOReturnCodes.OK) {
                    return returnValue;
                }
                try {
                    // The old file is deleted first. GetFileStatus already counted its length as
                    // space that would be freed.
                    if (File.Exists(filePath)) {
                        File.Delete(filePath);
                    }
                    // Write the configuration to the file
                    XmlTextWriter objTextWriter = new XmlTextWriter(filePath, System.Text.Encoding.UTF8);
                    // The writer produces indented UTF-8, and the using block disposes it even if
                    // Save throws.
                    using (objTextWriter) {
                        objTextWriter.Formatting = Formatting.Indented;
                        objXmlDocument.Save(objTextWriter);
                        objTextWriter.Flush();
                        objTextWriter.Close();
                    }
                    objTextWriter = null;
                    // Only CONFIGFILE saves record the path as the scanner's config file. Every
                    // successful write, whatever the mode, is added to the recent-file list.
                    if (saveMode == EConfigurationProtocols.CONFIGFILE) {
                        objScanner.ConfigFileName = filePath;
                    }
                    Resources.UpdateRecentFileList(new FileItem(FileTypes.SCANNER_CONFIG, objScanner.ConfigName,objScanner.ConfigFileVersion, filePath, objScanner.Family, DateTime.Now));
                } catch (Exception ex) {
                    if (ex is UnauthorizedAccessException) {
                        return IOReturnCodes.READONLY;
                    } else if (ex is DirectoryNotFoundException || ex is NotSupportedException || ex is PathTooLongException) {
                        return IOReturnCodes.FILE_NOT_FOUND;
                    } else if (ex is IOException) {
                        // IOExceptions are sorted by searching the lower-cased message for
                        // localized resource text. Any other IOException falls through to
                        // FILE_NOT_FOUND.
                        if (ex.Message.ToLower().Contains(Properties.NGApplicationManagerRes.UsedByAnotherProcess_Message)) {
                            return IOReturnCodes.FILE_IN_USE;
                        } else if (ex.Message.ToLower().Contains(Properties.NGApplicationManagerRes.NotEnoughSpace)) {
                            // On a disk-full error the partly written file is removed, and any
                            // failure while removing it is ignored.
                            if (File.Exists(filePath)) {
                                try {
                                    File.Delete(filePath);
                                } catch (Exception) { }
                            }
                            return IOReturnCodes.NOT_ENOUGH_SPACE;
                        }
                    }
                    return IOReturnCodes.FILE_NOT_FOUND;
                }
                // The file stays on disk even when adding the self hash fails, but the caller gets
                // ERROR.
                if (!Validator.AddSelfHash(filePath)) {
                    return IOReturnCodes.ERROR;
                }
                return IOReturnCodes.OK;
            } catch (Exception) {
                return IOReturnCodes.ERROR;
            }
        }
        #endregion
    }
}
