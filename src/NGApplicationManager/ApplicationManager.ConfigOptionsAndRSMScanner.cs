/*
 * Builds the Scanner object that describes a connected device and prepares its configuration
 * options. GetScanner loads the scanner model from its plugin. When the state is SCANNER_READ_NG,
 * it asks the device which attributes it supports and reads values in separate passes: one batch
 * for non-string values, the config name (616), safe-array values in privilege mode, and other
 * string values one at a time. It then runs the SDI, ADF, DLP, flexi-script and synapse
 * post-processing, writes the config name back, merges values from a secondary scanner and sets
 * the cable type. Every device call depends on rsmControl.EnterPrivilegeModeWhenProgramming, so
 * each read sets that flag first. Failures become ScannerObjectStates values, not exceptions.
 * CreateConfigOptions builds the option tree from app settings, prunes it and limits choices to
 * the scanner's programming barcode types.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using System.Linq;
using NGSolutionGlobals;
using NGSynapseCodec;
using NGScannerCommunication;
using System.Xml.Linq;

namespace NGApplicationManager
{
    /// <summary>
    /// The class which holds the global data used in the application level.
    /// </summary>
    public partial class ApplicationManager:ISFDApplicationManagerHelper,IScannerDataProvider 
    {
        /// <summary>
        /// Returns null for a null scanner. Otherwise it returns a dictionary with fixed keys: 0
        /// for attribute 881, 1 for 882 and 2 for 883. A key is added only when the scanner has
        /// that raw parameter and globalData lists a standard with that AttributeID. For example, a
        /// scanner with 881 and 883 gives keys 0 and 2, with no key 1. Each entry is a new
        /// UDIStandard that copies the name, display name and attribute ID, with two empty field
        /// lists.
        /// </summary>
        private Dictionary<int, UDIStandard> GetUDIStanderds(Scanner scannerObj, IUDIParsingGlobalData globalData)
        {
            if (scannerObj == null)
                return null;

            Dictionary<int, UDIStandard> UdiSelectedStandards = new Dictionary<int, UDIStandard>();

            if (scannerObj.RawParameterDictionary.ContainsKey("881"))
            {
                // SingleOrDefault gives null when no standard matches, which skips the add. It
                // throws if two standards share the ID.
                UDIStandard o = (from o1 in globalData.UDIStandards where o1.AttributeID == "881" select o1).SingleOrDefault();
                if (o != null)
                    UdiSelectedStandards.Add(0, new UDIStandard(false, true, o.Name, o.DisplayName, o.AttributeID, new List<UDIParsingField>(), new List<UDIParsingField>()));
            }
            if (scannerObj.RawParameterDictionary.ContainsKey("882"))
            {
                UDIStandard o = (from o1 in globalData.UDIStandards where o1.AttributeID == "882" select o1).SingleOrDefault();
                if (o != null)
                    UdiSelectedStandards.Add(1, new UDIStandard(false, true, o.Name, o.DisplayName, o.AttributeID, new List<UDIParsingField>(), new List<UDIParsingField>()));
            }
            if (scannerObj.RawParameterDictionary.ContainsKey("883"))
            {
                UDIStandard o = (from o1 in globalData.UDIStandards where o1.AttributeID == "883" select o1).SingleOrDefault();
                if (o != null)
                    UdiSelectedStandards.Add(2, new UDIStandard(false, true, o.Name, o.DisplayName, o.AttributeID,new List<UDIParsingField>(),new List<UDIParsingField>()));
            }
            return UdiSelectedStandards;
        }

        /// <summary>
        /// Any exception is swallowed, which can leave ConfigOptions and ConfigOptionsDictionary
        /// partly built. The steps run in order: build and prune the tree, fill the dictionary,
        /// apply preferences, and then apply the device-specific overrides. A later step therefore
        /// wins over an earlier one.
        /// </summary>
        private void CreateConfigOptions(Scanner tempScanner)
        {
            try
            {
                // The XPath takes every child element of config-preferences. ReadParameters turns
                // those nodes into the ParameterItem tree.
                XmlNodeList configNodeList = ApplicationResource.GetManager().GetSettingXMLNodeList("/child::appconfig/child::settings/child::config-preferences/child::*");
                if (configNodeList != null)
                {
                    tempScanner.ConfigOptions = pluginManager.ReadParameters(configNodeList);
                    List<string> expList = new List<string>();
                    // The setting holds one or more parameter IDs separated by commas. These IDs
                    // are dropped from the tree below.
                    string exceptionList = Resources.GetSettingNode("/appconfig/settings/config-exceptions");
                    if (!string.IsNullOrEmpty(exceptionList))
                    {
                        if (exceptionList.Contains(","))
                        {
                            expList = exceptionList.Split(',').ToList();
                        }
                        else
                        {
                            expList.Add(exceptionList.Trim());
                        }
                    }
                    // The barcode type count is passed in because RemoveExceptionList removes the
                    // listed IDs only when the scanner supports no programming barcode types.
                    RemoveExceptionList(tempScanner.ConfigOptions, expList, tempScanner.SupportedProgrammingBarcodeTypes.Count);
                    // This runs after the exception removal, so a third-level group left empty by
                    // that removal is also dropped.
                    RemoveEmptyGroups(tempScanner.ConfigOptions);
                }
                // Runs even when no config nodes were found. The steps below look up parameters in
                // ConfigOptionsDictionary by parameter ID.
                readParameterTreeToDictionary(tempScanner.ConfigOptions, tempScanner.ConfigOptionsDictionary);
                //take Current values from preferences
                foreach (Parameter objPara in tempScanner.ConfigOptionsDictionary.Values)
                {
                    // A stored preference for the parameter ID replaces the current value only
                    // when it is non-empty.
                    if (ApplicationResource.GetManager().PreferenceGet(objPara.ID) != String.Empty)
                        objPara.SetCurrentValue(ApplicationResource.GetManager().PreferenceGet(objPara.ID));
                }
                // For Bluetooth scanners, option "1" of 100306 becomes both the default and the
                // current value. Because this follows the preference step, it overrides any saved
                // preference.
                if (tempScanner.IsBluetoothScanner && tempScanner.ConfigOptionsDictionary.ContainsKey("100306"))
                {
                    tempScanner.ConfigOptionsDictionary["100306"].DefaultValue = tempScanner.ConfigOptionsDictionary["100306"].ParaValues["1"];
                    tempScanner.ConfigOptionsDictionary["100306"].SetCurrentValue("1");
                }

                // The page limit comes from the CODE128 programming barcode type. If the scanner
                // has no such type, the limit is 6.
                ProgrammingBarcodeType supportedProgBarcode128 = tempScanner.SupportedProgrammingBarcodeTypes.FirstOrDefault(s => s.BarcodeID == "PBC-CODE128");
                int maxPageBarcode = 0;
                if (supportedProgBarcode128 != null)
                    maxPageBarcode = supportedProgBarcode128.MaxBarcodesPerPage;
                else
                    maxPageBarcode = 6;
                int newValue = 0;
                List<string> remvItem = new List<string>();                
                // Removes every 100302 option whose caption, read as an integer, is above the page
                // limit. A caption that is not a number stays int.MaxValue, so it is always
                // removed. For example, with a limit of 4 and captions "2", "4" and "6", only "6"
                // goes.
                if (tempScanner.ConfigOptionsDictionary.ContainsKey("100302"))
                {
                    foreach (string key in tempScanner.ConfigOptionsDictionary["100302"].ParaValues.Keys)
                    {
                        newValue = int.MaxValue;
                        if (!int.TryParse(tempScanner.ConfigOptionsDictionary["100302"].ParaValues[key].Caption, out newValue))
                            newValue = int.MaxValue;
                        if (newValue > maxPageBarcode)
                            remvItem.Add(key);
                    }
                    // Keys are collected first and removed afterwards, because removing entries
                    // while enumerating Keys would throw.
                    foreach (string paraKey in remvItem)
                    {
                        tempScanner.ConfigOptionsDictionary["100302"].ParaValues.Remove(paraKey);
                    }
                    // The current value becomes the last remaining option. If every option was
                    // removed, Last throws and the outer catch ends the method.
                    tempScanner.ConfigOptionsDictionary["100302"].SetCurrentValue(tempScanner.ConfigOptionsDictionary["100302"].ParaValues.Last().Value.Value);
                }
               
                // Adds a weight for each supported type: DATAMATRIX 8, PDF417 4, CODE128CONCAT 2,
                // CODE128 1. For example, PDF417 plus CODE128 gives 5, with isPDF417 and isCode128
                // set.
                int supportbarcode = 0;
                bool isDatamatrix = false, isPDF417 = false, isConcatcode128 = false, isCode128 = false;
                foreach (ProgrammingBarcodeType proBarINfo in tempScanner.SupportedProgrammingBarcodeTypes)
                {
                    switch (proBarINfo.BarcodeID)
                    {
                        case ("PBC-DATAMATRIX"):
                            {
                                supportbarcode = supportbarcode + 8;
                                isDatamatrix = true;
                                break;
                            }
                        case ("PBC-PDF417"):
                            {
                                supportbarcode = supportbarcode + 4;
                                isPDF417 = true;
                                break;
                            }
                        case ("PBC-CODE128CONCAT"):
                            {
                                supportbarcode = supportbarcode + 2;
                                isConcatcode128 = true;
                                break;
                            }
                        case ("PBC-CODE128"):
                            {
                                supportbarcode = supportbarcode + 1;
                                isCode128 = true;
                                break;
                            }
                    }
                }
                // 100300 option keys "3", "2", "1" and "0" are removed for DATAMATRIX, PDF417,
                // CODE128CONCAT and CODE128 when that type is missing. A set flag always raises
                // the sum to at least its own weight, so each test reduces to its flag. With a sum
                // of 5, options "3" and "1" are removed and "2" and "0" stay.
                if (supportbarcode < 8 || !isDatamatrix)
                {
                    if (tempScanner.ConfigOptionsDictionary.ContainsKey("100300"))
                        tempScanner.ConfigOptionsDictionary["100300"].ParaValues.Remove("3");
                }
                if (supportbarcode < 4 || !isPDF417)
                {
                    if (tempScanner.ConfigOptionsDictionary.ContainsKey("100300"))
                        tempScanner.ConfigOptionsDictionary["100300"].ParaValues.Remove("2");
                }
                if (supportbarcode < 2 || !isConcatcode128)
                {
                    if (tempScanner.ConfigOptionsDictionary.ContainsKey("100300"))
                        tempScanner.ConfigOptionsDictionary["100300"].ParaValues.Remove("1");
                }
                if (supportbarcode < 1 || !isCode128)
                {
                    if (tempScanner.ConfigOptionsDictionary.ContainsKey("100300"))
                        tempScanner.ConfigOptionsDictionary["100300"].ParaValues.Remove("0");
                }
                // If the default was among the removed options, the last remaining option becomes
                // the default. The current value is always set to the last remaining option,
                // whatever the saved preference was.
                if (tempScanner.ConfigOptionsDictionary.ContainsKey("100300") && tempScanner.ConfigOptionsDictionary["100300"].ParaValues.Count > 0)
                {
                    if (!tempScanner.ConfigOptionsDictionary["100300"].ParaValues.ContainsKey(tempScanner.ConfigOptionsDictionary["100300"].DefaultValue.Value))
                    {
                        tempScanner.ConfigOptionsDictionary["100300"].DefaultValue = (tempScanner.ConfigOptionsDictionary["100300"].ParaValues.Last().Value);
                    }
                    tempScanner.ConfigOptionsDictionary["100300"].SetCurrentValue(tempScanner.ConfigOptionsDictionary["100300"].ParaValues.Last().Value.Value);
                }
                
            }
            catch (Exception)
            {
            }
        }

        //Recursion of list to remove exceptionlist
        private void RemoveExceptionList(List<ParameterItem> ConfigOptions, List<string> expList, int SuppBarcodeCount)
        {
            // Walks the tree recursively through groups at any depth. It removes a Parameter whose
            // ID is in expList, but only when SuppBarcodeCount is 0. A null or empty expList
            // removes nothing. Exceptions are swallowed, so a failure partway leaves earlier
            // removals in place.
            try
            {
                // Iterates over a ToList copy so that ConfigOptions.Remove on the live list does
                // not break the enumeration.
                foreach (ParameterItem item in ConfigOptions.ToList())
                {
                    if (item.Item is Parameter)
                    {
                        if (expList != null && expList.Contains((item.Item as Parameter).ID))
                        {
                            if (SuppBarcodeCount == 0)
                                ConfigOptions.Remove(item);
                        }
                    }
                    else if (item.Item is ParameterGroup)
                    {
                        RemoveExceptionList((item.Item as ParameterGroup).Items, expList, SuppBarcodeCount);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        //Recursion of list to remove empty groups
        private void RemoveEmptyGroups(List<ParameterItem> ConfigOptions)
        {
            // Looks at exactly three levels: top-level groups, their subgroups and the groups
            // inside those. It removes only empty third-level groups. Top-level and second-level
            // groups stay even when empty, deeper levels are not examined, and a second-level
            // group emptied by this pass is not removed. Exceptions are swallowed.
            try
            {
                foreach (ParameterItem item in ConfigOptions.ToList())
                {
                    if (item.ItemType == GlobalEnumerations.NGItemTypes.PARAM_GROUP)
                    {
                        ParameterGroup ngItemsGroup = item.Item as ParameterGroup;
                        if (ngItemsGroup != null)
                        {
                            // Each level iterates over a copy, so removing from the parent's Items
                            // list during the loop is allowed.
                            foreach (ParameterItem subItem in ngItemsGroup.Items.ToList())
                            {
                                if (subItem.ItemType == GlobalEnumerations.NGItemTypes.PARAM_GROUP)
                                {
                                    ParameterGroup subngItemsGroup = subItem.Item as ParameterGroup;
                                    if (subngItemsGroup != null)
                                    {
                                        foreach (ParameterItem subsubItem in subngItemsGroup.Items.ToList())
                                        {
                                            if (subsubItem.ItemType == GlobalEnumerations.NGItemTypes.PARAM_GROUP)
                                            {
                                                ParameterGroup subsubngItemsGroup = subsubItem.Item as ParameterGroup;
                                                if (subsubngItemsGroup != null && subsubngItemsGroup.Items.Count == 0)
                                                {
                                                    subngItemsGroup.Items.Remove(subsubItem);
                                                }

                                            }
                                        }

                                    }

                                }
                            }

                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Retry query used after a failed or empty read. It prepends attribute 533 to the
        /// requested IDs and sets the privilege flag from IsPrivilageMode, which stays set after
        /// return. It then returns the device status. For example, "616" becomes
        /// "&lt;attrib_list&gt;533,616&lt;/attrib_list&gt;". Any exception yields an empty Output
        /// and RSM_NO_RESPONSE_COMPLETE, which callers treat as a failure.
        /// </summary>
        private RSMStatus ReCheckGetAttributes(RSMScanner ConnScanner, string attribList, bool IsPrivilageMode, out string Output)
        {
            try
            {
                string strAttribList = "<attrib_list>533," + attribList + "</attrib_list>";
                rsmControl.EnterPrivilegeModeWhenProgramming = IsPrivilageMode;
                return rsmControl.GetScannerAttributes(ConnScanner, strAttribList, out Output);
            }
            catch (Exception)
            {
                // Output must be assigned on every path because it is an out parameter.
                Output = "";
                return RSMStatus.RSM_NO_RESPONSE_COMPLETE;
            }
        }
        /// <summary>
        /// This method is used to retrieve scanner information
        /// </summary>
        /// <param name="ConnectedScanner"></param>
        /// <returns>Scanner</returns>
        public Scanner GetScanner(RSMScanner ConnectedScanner)
        {
            // A BufferDecodingFailedException from anywhere in the body returns a new Scanner with
            // SYNAPSE_BUFFER_DECODING_FAILED. Any other exception, including a null
            // ConnectedScanner, returns a new Scanner with OBJECT_NULL. Where a read fails, the
            // state becomes PARAM_RETREVE_FAILED and the partly filled scanner is returned at
            // once, skipping all later steps.
            try
            {
                Scanner tempScanner = GetScanner(ConnectedScanner.PlugIn);
                List<string> parameterList = new List<string>();
                bool isRSMAttribSupported = false;
                if (tempScanner.State == GlobalEnumerations.ScannerObjectStates.PLUGIN_READ_FAILED)
                {
                    // When the connected plugin could not be read, the scanner's LatestPlugIn is
                    // tried instead.
                    tempScanner = GetScanner(ConnectedScanner.LatestPlugIn);
                }

                //rsm version1 are not listed in attributes 
                // 135 added because it was not added in rsm_1.2/plugins/CLS_ScannerCapabilities/plugins.xml
                if (!ConnectedScanner.IsRSM2)
                {
                    // Setting version 1.0 here is what makes "135" get added to the supported list
                    // below.
                    tempScanner.Plugin.RSMVersion = 1.0;
                }
                // Only a scanner in the SCANNER_READ_NG state goes on to be read from the device.
                // Any other state is returned as it is.
                if (tempScanner.State != GlobalEnumerations.ScannerObjectStates.SCANNER_READ_NG)
                    return tempScanner;

                // If this discovery fails or returns no IDs, isRSMAttribSupported stays false and
                // every candidate parameter is queried.
                try
                {
                    //get the list of parameters supported by the scanner
                    string avlAttrXml = "";
                    RSMStatus status = rsmControl.GetAllScannerAttributes(ConnectedScanner, out avlAttrXml);
                    if (status == RSMStatus.RSM_SUCCESS)
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.LoadXml(avlAttrXml);
                        // The inner text of each attribute element is taken as a supported
                        // attribute ID.
                        XmlNodeList attribList = doc.SelectNodes("//attribute");
                        foreach (XmlNode node in attribList)
                        {
                            parameterList.Add(node.InnerText);
                        }
                        if (parameterList.Count > 0)
                        {
                            isRSMAttribSupported = true;
                            //for rsm1 and rsm1.2 pdf417 status not returning so, adding it explicitly.
                            if (tempScanner.Plugin.RSMVersion == 1.0)
                            {
                                parameterList.Add("135");
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

                // Parameters are sorted into three groups. Types other than S and A build one
                // comma list in attribQuery. S and A IDs in SAFE_ARRRAY_PARAMETER_LIST go to
                // safeArrPara. The remaining S and A IDs, except 616, go to normalPara and are
                // read one at a time.
                string attribQuery = "";
                string attribReply = "";
                List<string> normalPara = new List<string>();
                List<string> safeArrPara = new List<string>();
                RSMStatus result = RSMStatus.RSM_NO_RESPONSE_FAILED;
                foreach (Parameter para in tempScanner.RawParameterDictionary.Values)
                {
                    int paraID = -1;
                    // TryParse sets paraID to 0 when it fails, so an ID that is not a number
                    // passes the paraID >= 0 check below. Only negative numeric IDs are excluded
                    // by that check.
                    int.TryParse(para.ID, out paraID);
                    //16 Bit and 32 Bit Firmware Version Parameter can't be enquired using this path
                    if (paraID >= 45000 && paraID <= 49999)
                        continue;
                    // Only parameters whose Permission is exactly "R W P" are read from the
                    // device.
                    if (paraID >= 0 && para.Permission == "R W P")
                    {
                        if ((para.ValueType == "S" || para.ValueType == "A"))
                        {
                            if (GlobalConstants.SAFE_ARRRAY_PARAMETER_LIST.Contains(para.ID))
                            {
                                // When the device reported its supported IDs, only those are
                                // queried. Otherwise every candidate is queried.
                                if (!isRSMAttribSupported || (isRSMAttribSupported && parameterList.Contains(para.ID)))
                                    safeArrPara.Add(para.ID);
                            }
                            else
                            {
                                // 616 is left out of every group because it is read by its own
                                // step below.
                                if (para.ID != "616")
                                {
                                    if (!isRSMAttribSupported || (isRSMAttribSupported && parameterList.Contains(para.ID)))
                                        normalPara.Add(para.ID);
                                }
                            }
                        }
                        else
                        {
                            if (!isRSMAttribSupported || (isRSMAttribSupported && parameterList.Contains(para.ID)))
                                attribQuery = attribQuery + para.ID + ",";
                        }
                    }
                }
                if (attribQuery.Length > 0)
                {
                    // The trailing comma is cut off. For example, "1,2,3," becomes
                    // "<attrib_list>1,2,3</attrib_list>".
                    string attributeList = @"<attrib_list>" + attribQuery.Substring(0, attribQuery.Length - 1) + @"</attrib_list>";
                    rsmControl.EnterPrivilegeModeWhenProgramming = false;
                    result = rsmControl.GetScannerAttributes(ConnectedScanner, attributeList, out attribReply);
                    if (result != RSMStatus.RSM_SUCCESS)
                    {
                        // Only RSM_INV_ATTRIBUTE gets a retry, with 533 prepended to the list. Any
                        // other failure, or a failed retry, ends the read.
                        if (result == RSMStatus.RSM_INV_ATTRIBUTE)
                        {
                            attributeList = @"<attrib_list>" + 533 + "," + attribQuery.Substring(0, attribQuery.Length - 1) + @"</attrib_list>";
                            rsmControl.EnterPrivilegeModeWhenProgramming = false;
                            result = rsmControl.GetScannerAttributes(ConnectedScanner, attributeList, out attribReply);
                        }
                        if (result != RSMStatus.RSM_SUCCESS)
                        {
                            tempScanner.State = GlobalEnumerations.ScannerObjectStates.PARAM_RETREVE_FAILED;
                            return tempScanner;
                        }
                    }

                    // readAttribList takes the reply text for tempScanner. Later code reads 616's
                    // CurrentValue right after such a call.
                    readAttribList(tempScanner, attribReply, true);
                }

                // Reads the config name. A reply that is blank or holds only an empty attribute
                // element counts as no answer and gets one retry with 533. If the retry also
                // fails, or 616 is not a raw parameter, the name becomes the UntitledUsb resource.
                if (tempScanner.RawParameterDictionary.ContainsKey("616"))
                {
                    //copy the current config name to the scanner personality
                    attribQuery = "<attrib_list>" + "616" + "</attrib_list>";
                    rsmControl.EnterPrivilegeModeWhenProgramming = false;
                    result = rsmControl.GetScannerAttributes(ConnectedScanner, attribQuery, out attribReply);
                    if (result == RSMStatus.RSM_SUCCESS)
                    {
                        if (string.IsNullOrEmpty(attribReply.Trim()) || string.Compare(attribReply.Trim(), @"<attrib_list><attribute></attribute></attrib_list>") == 0)
                        {
                            result = ReCheckGetAttributes(ConnectedScanner, "616", false, out attribReply);
                            if (result == RSMStatus.RSM_SUCCESS)
                            {
                                readAttribList(tempScanner, attribReply, true);
                                // Trimmed because the name is stored space-padded to 16
                                // characters, as written back below.
                                tempScanner.ConfigName = tempScanner.RawParameterDictionary["616"].CurrentValue.Value.Trim();
                            }
                            else
                            {
                                tempScanner.ConfigName = Properties.NGApplicationManagerRes.UntitledUsb;
                            }
                        }
                        else
                        {
                            readAttribList(tempScanner, attribReply, true);
                            tempScanner.ConfigName = tempScanner.RawParameterDictionary["616"].CurrentValue.Value.Trim();
                        }
                    }
                    else
                    {
                        result = ReCheckGetAttributes(ConnectedScanner, "616", false, out attribReply);
                        if (result == RSMStatus.RSM_SUCCESS)
                        {
                            readAttribList(tempScanner, attribReply, true);
                            tempScanner.ConfigName = tempScanner.RawParameterDictionary["616"].CurrentValue.Value.Trim();
                        }
                        else
                        {
                            tempScanner.ConfigName = Properties.NGApplicationManagerRes.UntitledUsb;
                        }
                    }
                }
                else
                {
                    tempScanner.ConfigName = Properties.NGApplicationManagerRes.UntitledUsb;
                }

                //some time default privelage access is not enough to read certain attributes so setting it to true
                if (safeArrPara.Count > 0)
                {

                    // IDs are ordered with compareStringAsInt and then joined by Aggregate into
                    // "a,b,c," with a trailing comma. For example, "22" and "1" could become
                    // "1,22," before the comma is cut off.
                    safeArrPara.Sort(compareStringAsInt);
                    string safeArrParaIDs = "";
                    safeArrParaIDs = safeArrPara.Aggregate(safeArrParaIDs, (current, safePara) => current + (safePara + ","));

                    // A single safe-array ID gets one retry with 533 after a failed or empty
                    // reply. With several IDs, a failed read ends at once without a retry.
                    if (safeArrPara.Count == 1)
                    {
                        attribQuery = "<attrib_list>" + safeArrParaIDs.Substring(0, safeArrParaIDs.Length - 1) + "</attrib_list>";
                        // Privilege mode is turned on for these reads only. The flag is reset
                        // before each of the later reads.
                        rsmControl.EnterPrivilegeModeWhenProgramming = true;
                        result = rsmControl.GetScannerAttributes(ConnectedScanner, attribQuery, out attribReply);
                        if (result != RSMStatus.RSM_SUCCESS)
                        {
                            result = ReCheckGetAttributes(ConnectedScanner, safeArrParaIDs.Substring(0, safeArrParaIDs.Length - 1), true, out attribReply);
                            if (result != RSMStatus.RSM_SUCCESS)
                            {
                                tempScanner.State = GlobalEnumerations.ScannerObjectStates.PARAM_RETREVE_FAILED;
                                return tempScanner;
                            }
                        }
                        else if ((string.IsNullOrEmpty(attribReply.Trim())) || (string.Compare(attribReply.Trim(), @"<attrib_list><attribute></attribute></attrib_list>") == 0))
                        {
                            result = ReCheckGetAttributes(ConnectedScanner, safeArrParaIDs.Substring(0, safeArrParaIDs.Length - 1), true, out attribReply);
                            if (result != RSMStatus.RSM_SUCCESS)
                            {
                                tempScanner.State = GlobalEnumerations.ScannerObjectStates.PARAM_RETREVE_FAILED;
                                return tempScanner;
                            }
                        }
                    }
                    else
                    {
                        attribQuery = "<attrib_list>" + safeArrParaIDs.Substring(0, safeArrParaIDs.Length - 1) + "</attrib_list>";
                        rsmControl.EnterPrivilegeModeWhenProgramming = true;
                        result = rsmControl.GetScannerAttributes(ConnectedScanner, attribQuery, out attribReply);
                        if (result != RSMStatus.RSM_SUCCESS)
                        {
                            tempScanner.State = GlobalEnumerations.ScannerObjectStates.PARAM_RETREVE_FAILED;
                            return tempScanner;
                        }
                    }
                    // Reached only after a successful read, because every failure path above
                    // returns.
                    readAttribList(tempScanner, attribReply, true);
                }

                //when null strings are tried to be read the output buffer becomes too large so reading null strings seperately
                if (normalPara.Count > 0)
                {
                    // Each string parameter is read on its own. Privilege mode is on only for 135.
                    foreach (string paraID in normalPara)
                    {
                        if (paraID == "135")
                        {
                            rsmControl.EnterPrivilegeModeWhenProgramming = true;
                        }
                        else
                            rsmControl.EnterPrivilegeModeWhenProgramming = false;
                        Parameter para = tempScanner.RawParameterDictionary[paraID];
                        // For TONE parameters, the caption of the STATUS_PARAMETER option holds
                        // the ID of a status attribute, which is read first. The tone value is
                        // read only when that reply contains an element with text 2 or 1.
                        // Otherwise the parameter is skipped without changing the state.
                        if (para.UIType == "TONE")
                        {
                            if (para.ParaValues.ContainsKey(GlobalEnumerations.ScanToneParameterOptions.STATUS_PARAMETER))
                            {
                                attribQuery = "<attrib_list>" + para.ParaValues[GlobalEnumerations.ScanToneParameterOptions.STATUS_PARAMETER].Caption + "</attrib_list>";
                                result = rsmControl.GetScannerAttributes(ConnectedScanner, attribQuery, out attribReply);
                                if (result == RSMStatus.RSM_SUCCESS && (attribReply.Contains(">2<") || attribReply.Contains(">1<")))
                                {
                                    attribQuery = "<attrib_list>" + paraID + "</attrib_list>";
                                    result = rsmControl.GetScannerAttributes(ConnectedScanner, attribQuery, out attribReply);
                                    if (result != RSMStatus.RSM_SUCCESS)
                                    {
                                        result = ReCheckGetAttributes(ConnectedScanner, paraID, false, out attribReply);
                                        if (result != RSMStatus.RSM_SUCCESS)
                                        {
                                            tempScanner.State = GlobalEnumerations.ScannerObjectStates.PARAM_RETREVE_FAILED;
                                            return tempScanner;
                                        }
                                    }
                                    else if ((string.IsNullOrEmpty(attribReply.Trim())) || (string.Compare(attribReply.Trim(), @"<attrib_list><attribute></attribute></attrib_list>") == 0))
                                    {
                                        result = ReCheckGetAttributes(ConnectedScanner, paraID, false, out attribReply);
                                        if (result != RSMStatus.RSM_SUCCESS)
                                        {
                                            tempScanner.State = GlobalEnumerations.ScannerObjectStates.PARAM_RETREVE_FAILED;
                                            return tempScanner;
                                        }
                                    }
                                    readAttribList(tempScanner, attribReply, true);
                                }
                            }
                        }
                        else
                        {
                            // Same pattern as the tone read: a failed or empty reply gets one
                            // retry with 533, and a failed retry ends the read.
                            attribQuery = "<attrib_list>" + paraID + "</attrib_list>";
                            result = rsmControl.GetScannerAttributes(ConnectedScanner, attribQuery, out attribReply);
                            if (result != RSMStatus.RSM_SUCCESS)
                            {
                                result = ReCheckGetAttributes(ConnectedScanner, paraID, false, out attribReply);
                                // For 614 a failed retry is tolerated, and readAttribList still
                                // runs on whatever reply came back.
                                if (result != RSMStatus.RSM_SUCCESS && paraID != "614")
                                {
                                    tempScanner.State = GlobalEnumerations.ScannerObjectStates.PARAM_RETREVE_FAILED;
                                    return tempScanner;
                                }
                            }
                            else if ((string.IsNullOrEmpty(attribReply.Trim())) || (string.Compare(attribReply.Trim(), @"<attrib_list><attribute></attribute></attrib_list>") == 0))
                            {
                                result = ReCheckGetAttributes(ConnectedScanner, paraID, false, out attribReply);
                                if (result != RSMStatus.RSM_SUCCESS && paraID != "614")
                                {
                                    tempScanner.State = GlobalEnumerations.ScannerObjectStates.PARAM_RETREVE_FAILED;
                                    return tempScanner;
                                }
                            }
                            readAttribList(tempScanner, attribReply, true);
                        }
                    }
                }
                // When 1755 is present, its current value is passed to SetSDISelectedCodes.
                if (tempScanner.RawParameterDictionary.ContainsKey("1755")
                    && tempScanner.RawParameterDictionary.ContainsKey("1755"))
                {
                    string sdiSupportedCodes = tempScanner.RawParameterDictionary["1755"].CurrentValue.Value;
                    SetSDISelectedCodes(tempScanner, sdiSupportedCodes);
                }

                // A failure in ADF processing only marks the state as PARAM_PROCESSING_FAILED. The
                // remaining steps still run.
                if (tempScanner.RawParameterDictionary.ContainsKey("392") || tempScanner.RawParameterDictionary.ContainsKey("235"))
                {
                    try
                    {
                        processADF(tempScanner);
                    }
                    catch (Exception)
                    {
                        tempScanner.State = GlobalEnumerations.ScannerObjectStates.PARAM_PROCESSING_FAILED;
                    }
                }
                if (tempScanner.RawParameterDictionary.ContainsKey("646"))
                {
                    try
                    {
                        processDLP(tempScanner);
                    }
                    catch (Exception)
                    {
                        tempScanner.State = GlobalEnumerations.ScannerObjectStates.PARAM_PROCESSING_FAILED;
                    }
                }

                
                // Flexi-script processing runs only when attribute 834 is present. If the buffer
                // changed during processing, MDF and UDI categories that have rules in the hex
                // buffer are flagged as undecodable and switched off.
                if (tempScanner.RawParameterDictionary.ContainsKey("834"))
                {
                    try
                    {
                        tempScanner.IsCofigRetrivedFromScanner = true;
                        GetManager().FlexiScriptManagerInstance.Process(tempScanner);
						if (GetManager().FlexiScriptManagerInstance.IsFlexiScriptBufferChanged(tempScanner))
                        {
                            if (tempScanner.MDFParameterCat != null && tempScanner.MDFParameterCat.IsRulesPresentInHexBuffer)
                            {
                                tempScanner.MDFParameterCat.UndecodableRulesPresent = true;
                                tempScanner.MDFParameterCat.MDFSetting = GlobalEnumerations.DataFormattingSettings.MDFOff;
                            }
                            if (tempScanner.UdiParameterCat != null && tempScanner.UdiParameterCat.IsRulesPresentInHexBuffer)
                            {
                                tempScanner.UdiParameterCat.UndecodableRulesPresent = true;
                                tempScanner.UdiParameterCat.UDISetting = GlobalEnumerations.DataFormattingSettings.UDIOff;
                            }
                        }
                        // A non-default preferred symbol adds one to the variation count of the
                        // SYMBOLOGIES group and marks the group as changed by it.
                        if (tempScanner.MDFParameterCat != null && tempScanner.MDFParameterCat.IsRulesPresentInHexBuffer && tempScanner.MDFParameterCat.PreferredSymbol != null && !tempScanner.MDFParameterCat.IsPSDefault() && tempScanner.RawParameterGroups.ContainsKey("SYMBOLOGIES"))
                        {
                            RawParameterGroup symbGroup = tempScanner.RawParameterGroups["SYMBOLOGIES"];
                            if (symbGroup != null)
                            {
                                symbGroup.VariationFromDefault++;
                                symbGroup.ChangedByPS = true;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        tempScanner.State = GlobalEnumerations.ScannerObjectStates.FLEXI_SCRIPT_PROCESSING_FAILED;
                    }
                }
                if (tempScanner.RawParameterDictionary.ContainsKey("135"))
                {
                    // Runs after the flexi-script step and after all reads, so it sees every value
                    // loaded above.
                    DecodeSynapseBuffer(tempScanner, string.Empty);
                }
                rsmControl.EnterPrivilegeModeWhenProgramming = false;
                // Writes the config name back to 616 with privilege mode off. The name is
                // space-padded to 16 characters and XML-escaped; for example "Lab" is sent
                // followed by 13 spaces. The flag is then left on after the write.
                rsmControl.SetAttributes(ConnectedScanner, "<attrib_list><attribute><id>616</id><datatype>S</datatype><value>" + System.Security.SecurityElement.Escape(tempScanner.ConfigName.PadRight(16, ' ')) + "</value></attribute></attrib_list>", true);
                rsmControl.EnterPrivilegeModeWhenProgramming = true;
                // Each scanner that reports the FactoryDefaults name gets the Defaults resource
                // plus a space and the next value of retrievedDefaultConfigCount, which keeps
                // counting across calls. This comes after the write above, so the new name changes
                // only the in-memory values.
                if (tempScanner.ConfigName.Trim() == Properties.NGApplicationManagerRes.FactoryDefaults)
                {
                    retrievedDefaultConfigCount++;
                    string configName = Properties.NGApplicationManagerRes.Defaults + " " + retrievedDefaultConfigCount.ToString();
                    if (tempScanner.RawParameterDictionary.ContainsKey("616"))
                    {
                        tempScanner.RawParameterDictionary["616"].SetCurrentValue(configName);
                    }
                }
                // ConfigName is synced from 616 so that it picks up any rename made above.
                if (tempScanner.RawParameterDictionary.ContainsKey("616"))
                {
                    tempScanner.ConfigName = tempScanner.RawParameterDictionary["616"].CurrentValue.Value.Trim();
                }

                // The secondary scanner is read by calling GetScanner recursively, which also
                // writes 616 to it. Its values are copied only when its state is none of the four
                // listed. An ID is copied only when the secondary reports it, neither list
                // excludes it, and both scanners have it.
                if (ConnectedScanner.SecondaryScanner != null)
                {
                    Scanner btScanner = GetScanner(ConnectedScanner.SecondaryScanner);
                    if (btScanner.State != GlobalEnumerations.ScannerObjectStates.PARAM_RETREVE_FAILED &&
                        btScanner.State != GlobalEnumerations.ScannerObjectStates.SCANNER_READ_FROM_NG &&
                        btScanner.State != GlobalEnumerations.ScannerObjectStates.READ_FROM_BUFFER &&
                        btScanner.State != GlobalEnumerations.ScannerObjectStates.OBJECT_NULL)
                    {
                        string output = "";
                        RSMStatus status = RSMControl.GetAllScannerAttributes(ConnectedScanner.SecondaryScanner, out output);
                        if (status == RSMStatus.RSM_SUCCESS)
                        {
                            XmlDocument doc = new XmlDocument();
                            doc.LoadXml(output);
                            foreach (XmlNode node in doc.SelectNodes("//attribute"))
                            {
                                string id = node.InnerText;
                                // The list and the ID are wrapped in commas so that only whole IDs
                                // match. For example, "98" matches but "980" does not.
                                if (!",392,98,99,100,101,102,103,104,105,106,107,108,109,646,".Contains("," + id + ","))
                                {
                                    if (tempScanner.RawParameterDictionary.ContainsKey(id) && btScanner.RawParameterDictionary.ContainsKey(id) && !GlobalConstants.BT_SCANNER_ONLY_PARAMETERS.Contains(id))
                                    {
                                        tempScanner.RawParameterDictionary[id].SetCurrentValue(btScanner.RawParameterDictionary[id].CurrentValue.Value);
                                    }
                                }
                            }
                            // If the secondary reports 135, the synapse buffer is decoded again so
                            // that the copied values are used.
                            if (output.Contains(">" + "135" + "<"))
                            {
                                DecodeSynapseBuffer(tempScanner, string.Empty);
                            }
                        }
                    }
                }
                // Asset info is taken from the secondary scanner only when BluetoothState is 2 and
                // a secondary exists. Otherwise it comes from the connected scanner.
                int assetInfoScannerID = (ConnectedScanner.BluetoothState == 2 && ConnectedScanner.SecondaryScanner != null) ? ConnectedScanner.SecondaryScanner.Id : ConnectedScanner.Id;
                string cableType;
                bool isBarSupported = rsmControl.GetExtendedAssetInfo(assetInfoScannerID, out cableType);
                // When 45001 is absent, SingleOrDefault gives the default pair, with a null Key
                // and a null Value.
                KeyValuePair<string, Parameter> cableParameter = tempScanner.RawParameterDictionary.SingleOrDefault(o => o.Key == "45001");
                if (isBarSupported && !string.IsNullOrEmpty(cableType))
                {
                    // The hex cable type becomes a decimal option key; for example "0x1A" becomes
                    // "26". Text that is not valid hex throws, and the outer catch then returns an
                    // OBJECT_NULL scanner.
                    cableType = cableType.Replace("0x", string.Empty);
                    int iCableType = Convert.ToInt32(cableType, 16);
                    cableType = iCableType.ToString();
                    if (cableParameter.Value != null && cableParameter.Value.ParaValues.Keys.Contains(cableType) && cableParameter.Value.ParaValues[cableType] != null)
                    {
                        cableParameter.Value.SetCurrentValue(cableType);
                    }
                }
                else
                {
                    // Without cable info, IsCableSettingChanged is true only when 45001 exists
                    // with more than one option. A null Key stops the check before Value is used.
                    tempScanner.IsCableSettingChanged = !string.IsNullOrEmpty(cableParameter.Key) && cableParameter.Value.ParaValues.Count() > 1;
                }
                return tempScanner;
            }
            catch (BufferDecodingFailedException)
            {
                return new Scanner() { State = GlobalEnumerations.ScannerObjectStates.SYNAPSE_BUFFER_DECODING_FAILED };
            }
            catch (Exception)
            {
                return new Scanner() { State = GlobalEnumerations.ScannerObjectStates.OBJECT_NULL };
            }

        }
    }
}
