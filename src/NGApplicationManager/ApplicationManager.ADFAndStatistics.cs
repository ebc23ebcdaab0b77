/*
 * Translates a scanner's raw parameter dictionary into its data-formatting (ADF) state, and
 * provides the application manager's statistics operations. The static ADF routine reads parameter
 * "392" to choose a none, carriage-return, tab or parsed rule-set format. It then maps parameter
 * "235" to a prefix/suffix setting and resolves the prefix and suffix key codes from paired
 * parameters, writing everything into the scanner's ADF parameter category. The statistics methods
 * build StatScanner objects from a statistics file or a connected scanner, list statistics files
 * in a folder and its staging subfolders, and save, email or export the gathered values. Most
 * statistics work is handed to a statistics manager; this code decides which status or IO return
 * code the caller sees.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using NGApplicationManager.Properties;
using NGSolutionGlobals;
using NGEmailClient;
using NGScannerCommunication;
using NGADFMachine;
using NGStatistics;
using NGSynapseCodec;
using NGVendor;
using MdfCodec = NGMDFCodec.MDFCodec;
using NGSFDManager;
using NGDLParsingCodec;
using NGMDFCodec;
using NGUDIParsingCodec;

namespace NGApplicationManager
{
    public partial class ApplicationManager : ISFDApplicationManagerHelper, IScannerDataProvider
    {
        #region Static Methods

        /// <summary>
        /// Fills returnScanner.ADFParameterCat from RawParameterDictionary in a fixed order: the
        /// ADF format from "392", the prefix/suffix setting from "235", the prefix, suffix1 and
        /// suffix2 key codes, and finally a free-form fallback. Each step reads state that earlier
        /// steps left, so the order must be kept. Exceptions from rule parsing fall back to a
        /// default, but a malformed prefix or suffix value throws out of this method to the caller.
        /// </summary>
        static void processADF(Scanner returnScanner)
        {
            // Starting from ADF_NONE means that a scanner without "392", or one whose rules fail
            // to parse, ends with no format unless the check at the end switches it to free form.
            returnScanner.ADFParameterCat.ADFSetting = GlobalEnumerations.DataFormattingSettings.ADF_NONE;
            //Prepare prefix info
            bool prefix = returnScanner.RawParameterDictionary.ContainsKey("99") &&
                          returnScanner.RawParameterDictionary.ContainsKey("105");

            //Prepare suffix1 info
            bool suffix1 = returnScanner.RawParameterDictionary.ContainsKey("98") &&
                           returnScanner.RawParameterDictionary.ContainsKey("104");
            //Prepare suffix2 info
            bool suffix2 = returnScanner.RawParameterDictionary.ContainsKey("100") &&
                           returnScanner.RawParameterDictionary.ContainsKey("106");

            //Prepare advanced ADF info
            bool advADFrule = returnScanner.RawParameterDictionary.ContainsKey("392");
            // "235" holds the prefix/suffix setting. When it is absent, PrefixSuffixSetting keeps
            // the value the category already had, and the free-form check at the end still reads
            // that value.
            bool prefixSuffixSettingParamExists = returnScanner.RawParameterDictionary.ContainsKey("235");
            // Set once "392" has been settled by a simple match, so rule-set parsing below runs
            // only when none of the plain formats matched.
            bool suffixSuccess = false;
            //Process advanced ADF first
            if (advADFrule)
            {
                // This indicates what kind of suffix we should process; for suffix processing, we need to handle three cases:
                // 1. We process original three-byte data format which doesn't have any available suffix field, hence ADF_NONE;
                // 2. For ADF_CARRIAGE_RETURN and ADF_TAB have special data format which only has limited suffix fields. 
                // Specifically, ADF_CARRIAGE_RETURN supports 0x07 0x09, 0x07 0x0d, 0x07 0x0a and four null(00 ) suffixes; ADF_TAB supports 0x07 0x09, 0x07 0x0d, 0x07 0x0a and ADF_CARRIAGE_RETURN can be support additionally according to the setting of PrefixSuffix
                // 3. For advanced ADF case. Detail information can be found inside advanced ADF parsing steps.

                bool isAdfNone = false;

                int adfNoneLength = "0x00 ".Length;
                int adfCarriageReturnLength = returnScanner.ADFParameterCat.GlobalData.AppendAnEnterADFBuffer.Length;
                int adfTabLength = returnScanner.ADFParameterCat.GlobalData.AppendATabADFBuffer.Length;

                //For firmware version 3.0t or later version that support ADF settings table, this setting indicates that whether suffix or prefix/suffix combination are required. 
                //The value "0x06 xx xx xx 00" represents suffix only, while other value(like 0x06 xx xx xx 06 (just example, not real value)) indicates prefix/suffix combination requirement.
                if (returnScanner.RawParameterDictionary["392"].CurrentValue.Value.ToUpper().StartsWith("0x00 ".ToUpper()))
                {
                    // Both sides of the comparison are upper-cased, so "0x00 ..." and "0X00 ..."
                    // both select ADF_NONE.
                    returnScanner.ADFParameterCat.ADFSetting = GlobalEnumerations.DataFormattingSettings.ADF_NONE;
                    isAdfNone = true;
                    suffixSuccess = true;
                }

                // The carriage-return and tab matches are tried only when the category does not
                // require a prefix/suffix pair. Otherwise any value other than the none value goes
                // straight to rule-set parsing.
                if (!returnScanner.ADFParameterCat.IsPrefixSuffixRequired)
                {
                    if (!isAdfNone)
                    {
                        // Parse advanced ADF for the legacy firmware less than 3.0t
                        // The setting of PrefixSuffix parameter indicates prefix or suffix we want to append, and the rule "0x07" plus Suffix1("0x09", "0x0d" or "0x0a") or four zeros ("0x00 0x00 0x00 0x00") plus Suffix 2("0x0d") or no Suffix 2('0x00 0x00 0x00 0x00") sequentially is the content the scanner sends. Here is an example, if PrefixSuffix is set to ADF_CARRIAGE_RETURN, and scanner actual send "0x07" "0x0d" "0x0a" 0x00 0x00 0x00. For firmware less than 3.0t, advanced ADF can be application on all types.
                        if (returnScanner.RawParameterDictionary["392"].CurrentValue.Value.ToUpper().StartsWith(returnScanner.ADFParameterCat.GlobalData.AppendAnEnterADFBuffer.ToUpper()))
                        {
                            // Only a prefix match is needed, so a value with extra bytes after the
                            // carriage-return buffer still selects this format.
                            returnScanner.ADFParameterCat.ADFSetting = GlobalEnumerations.DataFormattingSettings.ADF_CARRIAGE_RETURN;

                            suffixSuccess = true;
                        }

                        // Both checks run, so if a value began with both buffers, the tab check,
                        // which comes second, would decide the setting.
                        if (returnScanner.RawParameterDictionary["392"].CurrentValue.Value.ToUpper().StartsWith(returnScanner.ADFParameterCat.GlobalData.AppendATabADFBuffer.ToUpper()))
                        {
                            returnScanner.ADFParameterCat.ADFSetting = GlobalEnumerations.DataFormattingSettings.ADF_TAB;

                            suffixSuccess = true;
                        }
                    }
                }
                //Process advanced ADF
                if (!suffixSuccess)
                {
                    // A local variable is used because GetADFRuleSets takes it by ref; the action
                    // lookup below uses whatever that call leaves in it.
                    ADFGlobalData globalData = returnScanner.ADFParameterCat.GlobalData;
                    Dictionary<int, ADFRuleSet> ruleSets = new Dictionary<int, ADFRuleSet>();

                    // Any exception from parsing or renaming reaches the outer catch, which
                    // installs the rule sets built from "0x00 " and forces ADF_NONE.
                    try
                    {
                        //Initialize rulsets from bytes
                        ruleSets = ADFRuleMachine.Instance.GetADFRuleSets(returnScanner.RawParameterDictionary["392"].CurrentValue.Value, ref globalData);
                        try
                        {
                            //Get ADF Actions pre-defined in device.
                            List<ADFAction> predefinedADFActions = new List<ADFAction>();
                            // Builds six predefined actions from parameter pairs 98/104 through
                            // 103/109; for i = 2 these are "100" for the ADF value and "106" for
                            // the key code. List index i later stands in for rule actions whose
                            // ADFValue is 0x71 + i.
                            for (int i = 0; i < 6; i++)
                            {
                                string adfValuePara = (98 + i).ToString();
                                string adfKeyCodePara = (104 + i).ToString();
                                // These defaults hold only when a parameter is missing. TryParse
                                // writes 0 to its out argument on failure, so a value that is
                                // present but unparsable becomes 0, not the default.
                                int adfValue = 0x07;
                                int adfKeyCode = 13;

                                if (returnScanner.RawParameterDictionary.ContainsKey(adfValuePara))
                                {
                                    // Substring(2) drops the two-character hex prefix, so "0x07"
                                    // parses to 7. A value shorter than two characters throws, and
                                    // the inner catch handles it.
                                    Int32.TryParse(returnScanner.RawParameterDictionary[adfValuePara].CurrentValue.Value.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out adfValue);
                                }

                                if (returnScanner.RawParameterDictionary.ContainsKey(adfKeyCodePara))
                                {
                                    Int32.TryParse(returnScanner.RawParameterDictionary[adfKeyCodePara].CurrentValue.Value.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out adfKeyCode);
                                }

                                // The library is keyed by 0x40 plus the parameter value, so a
                                // parameter of 0x07 looks up action 0x47. The key code, 13 by
                                // default, indexes KeyCodeList to set that action's current value.
                                ADFAction ADFAction = globalData.ActionLibrary.GetActionByADFValue(0x40 + adfValue);
                                ADFAction.SetCurrentValue(ADFAction.KeyCodeList[adfKeyCode]);

                                predefinedADFActions.Add(ADFAction);
                            }

                            // Rule sets parsed from the device can refer to these device-defined
                            // actions through placeholder values.
                            foreach (ADFRuleSet ruleset in ruleSets.Values)
                            {
                                foreach (ADFRule rule in ruleset.Rules)
                                {
                                    for (int ix = 0; ix < rule.ADFActions.Count; ++ix)
                                    {
                                        ADFAction action = rule.ADFActions[ix];
                                        // The bounds are exclusive, so only 0x71 to 0x76 are
                                        // placeholders: 0x71 maps to index 0 and 0x76 to index 5,
                                        // matching the six entries built above.
                                        if (action.ADFValue > 0x70 && action.ADFValue < 0x77)
                                        {
                                            // Each replacement is a clone, so no two rules hold
                                            // the same action instance and editing one does not
                                            // change another.
                                            rule.EditAction(ix, predefinedADFActions[action.ADFValue - 0x71].Clone());
                                        }

                                    }
                                }
                            }
                        }
                        catch
                        {
                            // A failure while wiring the predefined actions only marks the raw
                            // data as invalid; the parsed rule sets are still applied below.
                            returnScanner.State = GlobalEnumerations.ScannerObjectStates.RAW_CONFIG_DATA_INVALID;
                        }

                        // If rule sets exist, the format becomes advanced. If the result is null,
                        // the sets built from "0x00 " are used and ADFSetting stays at the
                        // ADF_NONE set at the start.
                        if (ruleSets != null)
                        {
                            returnScanner.ADFParameterCat.ADFSetting = GlobalEnumerations.DataFormattingSettings.ADF_ADVANCED;
                            foreach (ADFRuleSet item in ruleSets.Values)
                            {
                                // Numbering restarts at 1 in each rule set, so two sets of two
                                // rules get names ending 1, 2, 1, 2.
                                int index = 1;
                                foreach (ADFRule rule in item.Rules)
                                {
                                    rule.Name = NGApplicationManagerRes.UnknownRule + " " + index.ToString();
                                    index++;
                                }
                            }
                            // MemoryRefresh runs after the assignment, so it works on the newly
                            // parsed rule sets.
                            returnScanner.ADFParameterCat.RuleSets = ruleSets;
                            returnScanner.ADFParameterCat.MemoryRefresh();
                        }
                        else
                        {
                            ruleSets = ADFRuleMachine.Instance.GetADFRuleSets("0x00 ", ref globalData);
                            returnScanner.ADFParameterCat.RuleSets = ruleSets;
                        }
                    }
                    catch (Exception)
                    {
                        returnScanner.ADFParameterCat.RuleSets = ADFRuleMachine.Instance.GetADFRuleSets("0x00 ", ref globalData);
                        returnScanner.ADFParameterCat.ADFSetting = GlobalEnumerations.DataFormattingSettings.ADF_NONE;
                    }
                    suffixSuccess = true;
                }
            }

            if (prefixSuffixSettingParamExists)
            {
                // The raw string is compared exactly. Only "0" to "7" map to a setting; anything
                // else, including padded or hex-style text, becomes INVALID, which the final
                // free-form check ignores.
                switch (returnScanner.RawParameterDictionary["235"].CurrentValue.Value)
                {
                    case "0":
                        returnScanner.ADFParameterCat.PrefixSuffixSetting = GlobalEnumerations.PrefixSuffixSettings.NONE;
                        break;
                    case "1":
                        returnScanner.ADFParameterCat.PrefixSuffixSetting = GlobalEnumerations.PrefixSuffixSettings.ENTER_TO_CR;
                        break;
                    case "2":
                        returnScanner.ADFParameterCat.PrefixSuffixSetting = GlobalEnumerations.PrefixSuffixSettings.ENTER_TO_TAB;
                        break;
                    case "3":
                        returnScanner.ADFParameterCat.PrefixSuffixSetting = GlobalEnumerations.PrefixSuffixSettings.TAB_TO_ENTER;
                        break;
                    case "4":
                        returnScanner.ADFParameterCat.PrefixSuffixSetting = GlobalEnumerations.PrefixSuffixSettings.CR_TO_ENTER;
                        break;
                    case "5":
                        returnScanner.ADFParameterCat.PrefixSuffixSetting = GlobalEnumerations.PrefixSuffixSettings.CR_TO_TAB;
                        break;
                    case "6":
                        returnScanner.ADFParameterCat.PrefixSuffixSetting = GlobalEnumerations.PrefixSuffixSettings.TAB_TO_CR;
                        break;
                    case "7":
                        returnScanner.ADFParameterCat.PrefixSuffixSetting = GlobalEnumerations.PrefixSuffixSettings.ENTER_TO_CR_ENTER;
                        break;
                    default:
                        returnScanner.ADFParameterCat.PrefixSuffixSetting = GlobalEnumerations.PrefixSuffixSettings.INVALID;
                        break;
                }
            }

            //Process prefix and suffix
            bool keyCodeIsFound = false;
            // Each key code is identified by a combined number: the decimal digit at index 3 of
            // the value parameter times 1000, plus the hex byte at indexes 2-3 of the key-code
            // parameter. For "0x07" and "0x0d" this gives 7 * 1000 + 13 = 7013.
            int ASCII = 0;

            // Prefix setting
            if (prefix)
            {
                // Both trimmed values need at least four characters, and index 3 of the first must
                // be a decimal digit; otherwise int.Parse or Convert throws out of this method.
                ASCII = (int.Parse(returnScanner.RawParameterDictionary["99"].CurrentValue.Value.Trim().Substring(3, 1)) * 1000) + Convert.ToInt32(returnScanner.RawParameterDictionary["105"].CurrentValue.Value.Trim().Substring(2, 2), 16);
                // The search stops at the first key code whose number matches, in group
                // enumeration order. If nothing matches, Prefix keeps its previous value.
                foreach (ADFKeyCodeGroup grp in returnScanner.ADFParameterCat.GlobalData.KeyCodeGroups.Values)
                {
                    foreach (ADFKeyCode key in grp.KeyCodes.Values)
                    {
                        if (key.KeyCodeASCII == ASCII)
                        {
                            returnScanner.ADFParameterCat.Prefix = key;
                            keyCodeIsFound = true;
                            break;
                        }
                    }

                    if (keyCodeIsFound)
                    {
                        break;
                    }
                }
                // Cleared so the suffix searches don't start with a stale found flag that would
                // stop them after their first group.
                keyCodeIsFound = false;
            }

            // Suffix1 setting
            if (suffix1)
            {
                // Same combined number as for the prefix, taken from "98" and "104".
                ASCII = (int.Parse(returnScanner.RawParameterDictionary["98"].CurrentValue.Value.Trim().Substring(3, 1)) * 1000) + Convert.ToInt32(returnScanner.RawParameterDictionary["104"].CurrentValue.Value.Trim().Substring(2, 2), 16);
                foreach (ADFKeyCodeGroup grp in returnScanner.ADFParameterCat.GlobalData.KeyCodeGroups.Values)
                {
                    foreach (ADFKeyCode key in grp.KeyCodes.Values)
                    {
                        if (key.KeyCodeASCII == ASCII)
                        {
                            returnScanner.ADFParameterCat.Suffix1 = key;
                            keyCodeIsFound = true;
                            break;
                        }
                    }

                    if (keyCodeIsFound)
                    {
                        break;
                    }
                }

                // When "235" is "1", a suffix1 of 0x07 with 0x09 or 0x0d sets the tab or
                // carriage-return format without resetting the category. This replaces any format
                // chosen from "392", including an advanced one.
                if (prefixSuffixSettingParamExists && returnScanner.RawParameterDictionary["235"].CurrentValue.Value == "1")
                {
                    if (returnScanner.RawParameterDictionary["98"].CurrentValue.Value.Trim().ToLower() == "0x07" &&
                        returnScanner.RawParameterDictionary["104"].CurrentValue.Value.Trim().ToLower() ==
                        "0x09")
                    {
                        returnScanner.ADFParameterCat.SetADFSettingsWithoutReset(GlobalEnumerations.DataFormattingSettings.ADF_TAB);
                    }
                    else if (returnScanner.RawParameterDictionary["98"].CurrentValue.Value.Trim().ToLower() == "0x07" &&
                        returnScanner.RawParameterDictionary["104"].CurrentValue.Value.Trim().ToLower() ==
                        "0x0d")
                    {
                        returnScanner.ADFParameterCat.SetADFSettingsWithoutReset(GlobalEnumerations.DataFormattingSettings.ADF_CARRIAGE_RETURN);
                    }
                }

                keyCodeIsFound = false;
            }

            // Suffix2 setting
            if (suffix2)
            {
                // Suffix2 is resolved only when the category supports it; otherwise its parameters
                // are ignored even if both are present.
                if (returnScanner.ADFParameterCat.SupportSuffix2)
                {
                    // Same combined number as for the prefix, from "100" and "106"; the found flag
                    // is not cleared afterwards because this is the last search.
                    ASCII = (int.Parse(returnScanner.RawParameterDictionary["100"].CurrentValue.Value.Trim().Substring(3, 1)) * 1000) + Convert.ToInt32(returnScanner.RawParameterDictionary["106"].CurrentValue.Value.Trim().Substring(2, 2), 16);

                    foreach (ADFKeyCodeGroup grp in returnScanner.ADFParameterCat.GlobalData.KeyCodeGroups.Values)
                    {
                        foreach (ADFKeyCode key in grp.KeyCodes.Values)
                        {
                            if (key.KeyCodeASCII == ASCII)
                            {
                                returnScanner.ADFParameterCat.Suffix2 = key;
                                keyCodeIsFound = true;
                                break;
                            }
                        }

                        if (keyCodeIsFound)
                        {
                            break;
                        }
                    }
                }
            }

            // A usable prefix/suffix setting with no other format chosen switches to free form.
            // NONE, INVALID, or a format already set leaves the setting unchanged.
            if (returnScanner.ADFParameterCat.PrefixSuffixSetting != GlobalEnumerations.PrefixSuffixSettings.NONE
                && returnScanner.ADFParameterCat.PrefixSuffixSetting != GlobalEnumerations.PrefixSuffixSettings.INVALID
                && returnScanner.ADFParameterCat.ADFSetting == GlobalEnumerations.DataFormattingSettings.ADF_NONE)
            {
                returnScanner.ADFParameterCat.SetADFSettingsWithoutReset(GlobalEnumerations.DataFormattingSettings.ADF_FREE_FORM);
            }
        }

        #endregion

        #region Methods
        
        #region Parameter management

        /// <summary>
        /// Resets the DL parsing category to its defaults through the codec; a null category is
        /// ignored.
        /// </summary>
        public void ResetToDefaults(DLParsingParaCat DLPCategory)
        {
            if (DLPCategory != null)
            {
                DLParsingCodec.SetToDefault(DLPCategory);
                // The result is discarded, so this line has an effect only through whatever the
                // IsDefault getter itself does.
                _ = DLPCategory.IsDefault;
            }
        }
        
        #endregion

        #region Statistics Methods
        /// <summary>
        /// Lists the local scanners whose current plug-in reports the METRICS capability. Unlike
        /// ScannerSupportStatistics, it does not fall back to querying attributes.
        /// </summary>
        public List<RSMScanner> GetOnlineStatisticsSupportedScannerList()
        {
            List<RSMScanner> scanners = rsmControl.GetLocalScanners();
            List<RSMScanner> returnScanners = new List<RSMScanner>();

            foreach (RSMScanner item in scanners)
            {
                if (item.PlugIn.Capabilities.ContainsKey(GlobalEnumerations.NGScannerCapabilities.METRICS))
                {
                    returnScanners.Add(item);
                }
            }
            return returnScanners;
        }
        /// <summary>
        /// Saves the statistics to a temporary file and emails it as an attachment, with a body
        /// filled in from a vendor text template. Any exception makes it return false instead of
        /// throwing.
        /// </summary>
        public bool EmailScannerStatistics(StatScanner ScannerObject)
        {
            try
            {
                string FileName = Path.GetFileNameWithoutExtension(ScannerObject.Filename);
                string orgiFileName = ScannerObject.Filename;
                // A scanner without a file name gets one built from the statistics resource
                // prefix, model, serial number and time stamp. For example, model "M1" and serial
                // "S2" give prefix + "M1_S2_" + date + "_" + time + ".scnstc", with the date as
                // yyyy.MM.dd and the time as HH-mm-ss.
                if (string.IsNullOrEmpty(orgiFileName))
                {
                    ScannerObject.Filename = String.Format("{0}{1}_{2}_{3}_{4}{5}",
                                                              NGApplicationManagerRes.StatisticsFile,
                                                              ScannerObject.Model,
                                                              ScannerObject.SerialNumber,
                                                              ScannerObject.TimeStamp.ToString("yyyy.MM.dd"),
                                                              ScannerObject.TimeStamp.ToString("HH-mm-ss"),
                                                              ".scnstc");
                    FileName = Path.GetFileNameWithoutExtension(ScannerObject.Filename);
                }
                
                DateTime Timestamp = ScannerObject.TimeStamp;

                // Placeholders such as %model% and %notes% are filled by plain string replacement;
                // a placeholder missing from the template is simply not filled.
                string strEmailMessage = VendorInfo.GetText("stat-email-body");

                strEmailMessage = strEmailMessage.Replace("%family%", ScannerObject.Plugin.Family);
                strEmailMessage = strEmailMessage.Replace("%configfilename%", Path.GetFileName(ScannerObject.Filename));
                strEmailMessage = strEmailMessage.Replace("%model%", ScannerObject.Model);
                strEmailMessage = strEmailMessage.Replace("%serialno%", ScannerObject.SerialNumber);
                strEmailMessage = strEmailMessage.Replace("%timestamp%", ScannerObject.TimeStamp.ToString());
                strEmailMessage = strEmailMessage.Replace("%pluginname%", ScannerObject.Plugin.FullNameEx);
                strEmailMessage = strEmailMessage.Replace("%notes%", ScannerObject.Notes);

                // The attachment is written under Paths.Temp with the scanner's file name, so the
                // email carries that name.
                string ToSaveFileName = Paths.Temp + "\\" + Path.GetFileName(ScannerObject.Filename);
                if (File.Exists(ToSaveFileName))
                {
                    try
                    {
                        File.Delete(ToSaveFileName);
                        SaveScannerStatistics(ScannerObject, ToSaveFileName);
                    }
                    catch (Exception )
                    {
                        // If an old copy can't be deleted or the save fails, a fresh name is used.
                        // GetTempFileName creates an empty file, which is deleted before ".scnstc"
                        // is appended, giving a unique path with the statistics extension.
                        ToSaveFileName = Path.GetTempFileName();
                        File.Delete(ToSaveFileName);
                        ToSaveFileName += ".scnstc";
                        SaveScannerStatistics(ScannerObject, ToSaveFileName);
                    }
                }
                else
                {
                    SaveScannerStatistics(ScannerObject, ToSaveFileName);
                }
                // The generated name is needed only for the attachment, so the caller's object
                // gets its original file name back.
                ScannerObject.Filename = orgiFileName;
                EmailClient client = new EmailClient();
                System.Collections.ArrayList attachments = new System.Collections.ArrayList();
                attachments.Add(ToSaveFileName);

                // The recipient list passed is empty; the client receives only a subject, the
                // attachment and the body.
                client.SendEmail(
                    new System.Collections.ArrayList(),
                    ScannerObject.Model + " - " + ScannerObject.SerialNumber + " - " + ScannerObject.TimeStamp.ToString() + " " + NGApplicationManagerRes.ScannerStatistics,
                    attachments,
                    strEmailMessage);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Collects statistics files from the folder and from two staging subfolders, whose paths
        /// are built by appending constants to the folder path, so the folder path and constants
        /// must join into valid paths. A missing folder returns an empty list.
        /// </summary>
        public List<ScannerFileItem> GetStatFilesFromFolder(string Folderpath)
        {
            List<ScannerFileItem> items = new List<ScannerFileItem>();
            if (!Directory.Exists(Folderpath))
                return items;
            // Extensions are matched case-insensitively by lower-casing the path, so ".SCNSTC" and
            // ".stgstc" files are both listed.
            foreach (string FilePath in Directory.GetFiles(Folderpath).Where(f => f.ToLower().EndsWith(".scnstc") || f.ToLower().EndsWith(".stgstc")))
            {
                ScannerFileItem item = Get123Scan2FileInfo(FilePath, GlobalEnumerations.FileTypes.STATISTICS);
                if (item != null)
                {
                    // A file is kept only when its information could be read, the file is
                    // available, it has a plug-in and it is typed as statistics.
                    if (item.FileAvailable && item.Plugin != null && item.FileTypes == GlobalEnumerations.FileTypes.STATISTICS)
                    {
                        items.Add(item);
                    }
                }
            }

            //Looking for staging flash drive statistics path
            if (Directory.Exists(Folderpath + GlobalConstants.STAGING_FLASH_DRIVE_STATISTICS_FILEPATH))
            {
                foreach (string FilePath in Directory.GetFiles(Folderpath + GlobalConstants.STAGING_FLASH_DRIVE_STATISTICS_FILEPATH).Where(f => f.ToLower().EndsWith(".scnstc") || f.ToLower().EndsWith(".stgstc")))
                {
                    ScannerFileItem item = Get123Scan2FileInfo(FilePath, GlobalEnumerations.FileTypes.STATISTICS);
                    if (item != null)
                    {
                        if (item.FileAvailable && item.Plugin != null && item.FileTypes == GlobalEnumerations.FileTypes.STATISTICS)
                        {
                            items.Add(item);
                        }
                    }
                }
            }
            //Looking for staging flash drive statistics old path
            if (Directory.Exists(Folderpath + GlobalConstants.STAGING_FLASH_DRIVE_STATISTICS_FILEPATH_OLD))
            {
                foreach (string FilePath in Directory.GetFiles(Folderpath + GlobalConstants.STAGING_FLASH_DRIVE_STATISTICS_FILEPATH_OLD).Where(f => f.ToLower().EndsWith(".scnstc") || f.ToLower().EndsWith(".stgstc")))
                {
                    ScannerFileItem item = Get123Scan2FileInfo(FilePath, GlobalEnumerations.FileTypes.STATISTICS);
                    if (item != null)
                    {
                        if (item.FileAvailable && item.Plugin != null && item.FileTypes == GlobalEnumerations.FileTypes.STATISTICS)
                        {
                            items.Add(item);
                        }
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// Loads a statistics file into a new StatScanner. The out value is always a fresh object,
        /// filled only as far as loading got. A missing file, a file that fails validation and an
        /// exception during loading each map to their own state.
        /// </summary>
        public GlobalEnumerations.ScannerObjectStates GetScannerStatistics(string Filename, out StatScanner Scanner)
        {
            Scanner = new StatScanner();
            if (!File.Exists(Filename))
            {
                return GlobalEnumerations.ScannerObjectStates.FILE_NOT_AVAILABLE;
            }

            //CheckFileValid
            if (IsValidFile(Filename, GlobalEnumerations.FileTypes.STATISTICS) == GlobalEnumerations.IOReturnCodes.SUCCESS)
            {
                try
                {
                    GlobalEnumerations.ScannerObjectStates returnState;
                    DateTime DateModified = new DateTime();
                    // A null file item is reported as STATISTICS_NOT_SUPPORTED before any
                    // statistic data is read.
                    ScannerFileItem item = Get123Scan2FileInfo(Filename, GlobalEnumerations.FileTypes.STATISTICS);
                    if(item != null)
                    {
                        Scanner.Plugin = item.Plugin;
                        Scanner.Model = item.Model;
                        Scanner.SerialNumber = item.SerialNumber;
                        Scanner.ConfigName = item.ConfigName;
                        Scanner.FirmwareDisplayName = item.FirmwareDisplayName;
                        Scanner.IsSavedToPC = false;
                        Scanner.Filename = Filename;
                        Scanner.Firmware = item.Firmware;
                        Scanner.DateOfManu = item.DateOfManu;
                        DateModified = File.GetLastWriteTime(Filename);
                    }
                    else
                    {
                        return GlobalEnumerations.ScannerObjectStates.STATISTICS_NOT_SUPPORTED;
                    }
                    // The state returned by this read is what the method returns, even when it is
                    // not a success; the remaining steps only adjust the file name and flags.
                    returnState = statisticsManager.GetStatisticDataFromFile(ref Scanner);

                    // Files opened from the internet cache or the temp folder are redirected to
                    // the statistics folder under the same name. The separator is appended because
                    // GetTempPath ends with one while GetDirectoryName does not.
                    if (Path.GetDirectoryName(Filename).ToUpper().Contains(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache).ToUpper()) ||
                        (Path.GetDirectoryName(Filename) + Path.DirectorySeparatorChar).ToUpper().Contains(Path.GetTempPath().ToUpper()))
                    {
                        Scanner.Filename = Paths.StatisticsPath + @"\" + Path.GetFileName(Filename);
                    }
                    else
                    {
                        // A .stgstc file gets an empty file name and stays marked as not saved to
                        // the PC; any other file is marked as saved and added to the recent file
                        // list.
                        if (Path.GetExtension(Filename).ToUpper().Contains("STGSTC"))
                            Scanner.Filename = "";
                        else
                        {
                            Scanner.IsSavedToPC = true;
                            try
                            {
                                // A failure to update the recent file list is ignored, so it can't
                                // turn a loaded file into INVALID_FILE.
                                Resources.UpdateRecentFileList(new FileItem(GlobalEnumerations.FileTypes.STATISTICS, Scanner.ConfigName, "000", Filename, Scanner.Plugin.Family, DateModified));
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    if (statisticsManager.IsMetricsSupported(Scanner))
                    {
                        Scanner.IsMetricsSupported = true;
                    }
                    return returnState;
                }
                catch
                {
                    return GlobalEnumerations.ScannerObjectStates.INVALID_FILE;
                }
            }
            else
            {
                return GlobalEnumerations.ScannerObjectStates.INVALID_FILE;
            }
        }

        /// <summary>
        /// The null check runs after the update call and tests the reference the caller passed,
        /// since nothing here reassigns it.
        /// </summary>
        public GlobalEnumerations.ScannerObjectStates UpdateScannerStatistics(ref StatScanner Scanner)
        {
            StatisticsManager.GetManager().UpdateStats(Scanner, true);
            if (Scanner != null)
                return GlobalEnumerations.ScannerObjectStates.SUCCESS;
            return GlobalEnumerations.ScannerObjectStates.NULL_POINTER_EXCEPTION;
        }
        
        /// <summary>
        /// Builds a StatScanner from a connected scanner. Data is read only when the current or
        /// latest plug-in is available. The result is SUCCESS when metrics are supported or a
        /// latest plug-in is available, and STATISTICS_NOT_SUPPORTED otherwise.
        /// </summary>
        public GlobalEnumerations.ScannerObjectStates GetScannerStatistics(RSMScanner ConnectedScanner, out StatScanner Scanner)
        {
            Scanner = new StatScanner();
            if (ConnectedScanner == null)
                return GlobalEnumerations.ScannerObjectStates.NULL_POINTER_EXCEPTION;
            Scanner.FirmwareDisplayName = ConnectedScanner.PlugIn.FirmwareDisplayName;
            Scanner.ConfigName = ConnectedScanner.ConfigName;
            Scanner.SerialNumber = ConnectedScanner.SerialNumber;

            Scanner.Model = ConnectedScanner.Model;
            Scanner.Firmware = ConnectedScanner.Firmware;
            // The manufacture date is stored as text in dd-MMM-yyyy form.
            Scanner.DateOfManu = ConnectedScanner.DateOfManufactureEx.ToString("dd-MMM-yyyy");
            try
            {
                if (ConnectedScanner.PlugIn.IsAvailable || ConnectedScanner.LatestPlugIn.IsAvailable)
                {
                    Scanner.Scanner = ConnectedScanner;
                    Scanner.IsSavedToPC = false;
                    StatisticsManager.GetManager().GetStatisticDataFromConnectedScanner(ref Scanner);
                }

                if (statisticsManager.IsMetricsSupported(Scanner))
                {
                    Scanner.IsMetricsSupported = true;
                    return GlobalEnumerations.ScannerObjectStates.SUCCESS;
                }
                else
                {
                    // Without metrics support, an available latest plug-in still counts as
                    // success, but IsMetricsSupported stays false.
                    if (ConnectedScanner.LatestPlugIn.IsAvailable)
                    {
                         return GlobalEnumerations.ScannerObjectStates.SUCCESS;
                    }
                    else
                    {
                        return GlobalEnumerations.ScannerObjectStates.STATISTICS_NOT_SUPPORTED;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception while reading is reported as NULL_POINTER_EXCEPTION, the same code
                // returned for a null scanner.
                return GlobalEnumerations.ScannerObjectStates.NULL_POINTER_EXCEPTION;
            }
        }
        
        /// <summary>
        /// Checks the capability list first. If METRICS is missing, it asks the scanner for
        /// attribute 15002 and then 30030; each counts only when the query succeeds and the reply
        /// contains that attribute number. Any exception yields false.
        /// </summary>
        public bool ScannerSupportStatistics(RSMScanner Scanner)
        {
            try
            {
                if (Scanner.PlugIn.Capabilities.ContainsKey(GlobalEnumerations.NGScannerCapabilities.METRICS))
                {
                    return true;
                }
                // Temp fix to patch firmware defect where GetCapabilities does not match GetAttributes
                const string STATISTICS = "<attrib_list>15002</attrib_list>";
                const string STATISTICS2 = "<attrib_list>30030</attrib_list>";
                string attribValue;
                if (rsmControl.GetScannerAttributes(Scanner, STATISTICS, out attribValue) ==
                    RSMStatus.SUCCESS && attribValue.Contains("15002"))
                {
                    return true;
                }
                else if (rsmControl.GetScannerAttributes(Scanner, STATISTICS2, out attribValue) ==
                    RSMStatus.SUCCESS && attribValue.Contains("30030"))
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Returns the shared statistics manager's definitions for the given groups unchanged.
        /// </summary>
        public Dictionary<string, List<StatDefinitionItem>> GetAllDefinitions(Dictionary<string, StatGroup> GroupList)
        {
            return StatisticsManager.GetManager().GetAllDefinitions(GroupList);

        }
        public List<StatDefinitionItem> GetStatisticsDefinitions(string groupID)
        {
            return StatisticsManager.GetManager().GetStatisticsDefinition(groupID);
        }
        
        /// <summary>
        /// Every non-success status from the manager becomes NULL_POINTER_EXCEPTION, so callers
        /// can't tell the kinds of failure apart here.
        /// </summary>
        public GlobalEnumerations.ScannerObjectStates RefreshScannerStatistics(ref StatScanner Scanner)
        {
            if (StatisticsManager.GetManager().RefreshScannerStatistics(ref Scanner) == RSMStatus.SUCCESS)
            {
                return GlobalEnumerations.ScannerObjectStates.SUCCESS;
            }
            return GlobalEnumerations.ScannerObjectStates.NULL_POINTER_EXCEPTION;
        }
        /// <summary>
        /// Both reset methods delegate to the shared statistics manager and return its result;
        /// GroupID selects the group for the single-group reset.
        /// </summary>
        public bool ResetStatistics(ref StatScanner Scanner, string GroupID)
        {
            return StatisticsManager.GetManager().ResetStatistics(ref Scanner, GroupID);
        }
        public bool ResetAllStatistics(ref StatScanner Scanner)
        {
            return StatisticsManager.GetManager().ResetAllStatistics(ref Scanner);
        }    
        
        /// <summary>
        /// Writes a text report with a header block, one "ID,Name,DisplayValue" line per statistic
        /// and a printed-date line, replacing any existing file. IO failures are mapped to return
        /// codes rather than thrown.
        /// </summary>
        public GlobalEnumerations.IOReturnCodes ExportStatisticsToCSV(StatScanner Scanner, string Filename)
        {
            StringBuilder buff = new StringBuilder();
            buff.AppendLine(NGApplicationManagerRes.ScannerStatisticsRep_Message);

            buff.AppendLine(NGApplicationManagerRes.ScannerDetailsMode_Message + " " + Scanner.Model + "  " + NGApplicationManagerRes.SerialNo + " " + Scanner.SerialNumber);

            buff.AppendLine(NGApplicationManagerRes.ScannerPlugIn + Scanner.Plugin.FullName);
            buff.AppendLine(NGApplicationManagerRes.ScannerFirmware + Scanner.FirmwareDisplayName);
            if(!String.IsNullOrEmpty(Scanner.DateOfManu))
            {
                buff.AppendLine(NGApplicationManagerRes.DateOfManufactureSc_Message + Scanner.DateOfManu);
            }
            
            buff.AppendLine(NGApplicationManagerRes.TimeStamp + Scanner.TimeStamp.ToString("yyyy.MM.dd HH:mm:ss"));
            buff.AppendLine();

            buff.AppendLine(NGApplicationManagerRes.IdTitleValue);

            // Fields are joined with plain commas, without quoting, in the order of the Statistics
            // dictionary's values.
            foreach (StatItem Item in Scanner.Statistics.Values)
            {
                buff.AppendLine(Item.ID + "," + Item.Name + "," + Item.DisplayValue);
            }
            buff.AppendLine();

            buff.AppendLine(NGApplicationManagerRes.PrintedDate + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));

            try
            {
                // The old file is deleted before writing, so the report fully replaces it.
                if (File.Exists(Filename))
                {
                    File.Delete(Filename);
                }
                System.IO.File.WriteAllText(Filename, buff.ToString());
            }
            catch (Exception IOError)
            {
                // Order matters: DirectoryNotFoundException and PathTooLongException derive from
                // IOException, so they must be tested before the general IOException branch.
                if (IOError is UnauthorizedAccessException)
                {
                    return GlobalEnumerations.IOReturnCodes.ACCESS_DENIED;
                }
                else if (IOError is DirectoryNotFoundException || IOError is NotSupportedException || IOError is PathTooLongException)
                {
                    return GlobalEnumerations.IOReturnCodes.INVALID_PATH;
                }
                else if (IOError is IOException)
                {
                    // The message is lower-cased before matching, so these resource strings must
                    // be lower case to match. IO errors that match neither string fall through to
                    // INVALID_PATH.
                    if (IOError.Message.ToLower().Contains(NGApplicationManagerRes.UsedByAnotherProcess_Message))
                    {
                        return GlobalEnumerations.IOReturnCodes.FILE_IN_USE;
                    }
                    else if (IOError.Message.ToLower().Contains(NGApplicationManagerRes.NotEnoughSpace))
                    {
                        // On a full disk the partly written file is removed, and any failure to
                        // delete it is ignored.
                        if (File.Exists(Filename))
                        {
                            try
                            {
                                File.Delete(Filename);
                            }
                            catch (Exception)
                            {
                            }
                        }
                        return GlobalEnumerations.IOReturnCodes.NO_DISK_SPACE;
                    }
                }
                return GlobalEnumerations.IOReturnCodes.INVALID_PATH;
            }
            return GlobalEnumerations.IOReturnCodes.SUCCESS;
        }

        public void GetSlowestDecodeImage(ref StatScanner statScanner, string statid)
        {
            StatManager.GetSlowestDecodeImage(ref statScanner, statid);
        }

        public void CleanTempImages()
        {
            StatManager.CleanImages();
        }
        #endregion

        #endregion
    }
}
