/*
 * Builds text reports about the locally installed scanner plug-ins and turns a selected plug-in
 * version into a configured Scanner object. The two report methods gather text in StringBuilders,
 * write it to a file under a Paths folder, open it in Notepad, and map any failure in that last
 * stage to FAIL_FILE_CREATE_ERROR. GetScanner asks the plug-in manager for a scanner and reads
 * codec settings from its PARAMETER capability attributes. It then attaches ADF, DLP, MDF and UDI
 * parameter categories according to which raw parameter IDs the scanner exposes.
 * SetSDISupportedCodeList, GetDecimalID and GetMDFRuleSets are helpers called from GetScanner, and
 * an exception inside its try block yields a NOT_FOUND scanner instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Timers;
using System.Windows.Forms;
using System.Windows.Input;

using NGADFMachine;
using NGApplicationManager.Properties;
using NGDLParsingCodec;
using NGMDFCodec;
using NGPluginManager;
using NGSFDManager;
using NGSolutionGlobals;
using System.Xml.Linq;
using NGUDIParsingCodec;

namespace NGApplicationManager
{
    public partial class ApplicationManager : ISFDApplicationManagerHelper, IScannerDataProvider
    {
        /// <summary>
        /// Shows the list of firmware/plug-ins that this
        /// instance of the application is specifically compatible with.
        /// </summary>
        public GlobalEnumerations.IOReturnCodes ShowPluginList()
        {
            // Method variables declarartion and initialization

            List<ScannerFamily> list;
            // Counts plug-ins across all families, not their versions; the total goes into the
            // summary header, which is why that header is assembled only after the listing loop.
            int pluginCount;
            StringBuilder sbAllPlugins;
            StringBuilder sbFinalString;

            // Method variables assigments

            list = this.pluginManager.GetLocalPluginList();
            pluginCount = 0;
            sbAllPlugins = new StringBuilder();
            sbFinalString = new StringBuilder();

            // Method actions:

            foreach (ScannerFamily family in list)
            {
                // Each plug-in gets a separator, its name, one line per version with its firmware,
                // then the model list; incrementing here makes the total the number of plug-ins
                // over all families.
                foreach (ScannerPlugIn plugIn in family.ScannerPlugInList)
                {
                    pluginCount++;
                    sbAllPlugins.AppendLine(Environment.NewLine + "------------------------------------------------------------------------------------------");
                    sbAllPlugins.AppendLine(Environment.NewLine + NGApplicationManagerRes.PlugIn + "          : " + plugIn.FullName);
                    sbAllPlugins.Append(Environment.NewLine + NGApplicationManagerRes.Revs + "        : ");

                    // Each version entry ends with a newline plus a run of spaces, so the next
                    // version starts indented under the first one after the label.
                    foreach (var SScannerItem in plugIn.ScannerPlugInVersionList.Values)
                    {
                        sbAllPlugins.Append(SScannerItem.FullName + "  " + NGApplicationManagerRes.Firmware + " " + SScannerItem.Firmware + ")" + Environment.NewLine + 
                        "                   ");
                    }

                    sbAllPlugins.Append(Environment.NewLine + NGApplicationManagerRes.SupportedModels + " : ");
                    // based on the latest plug-in models will be shown for all of the revs

                    foreach (string SScannerModel in plugIn.LatestPlugIn.Models)
                    {
                        sbAllPlugins.Append(SScannerModel + Environment.NewLine + "                   ");
                    }
                }
            }

            // Closes the last plug-in block; with an empty plug-in list the report still gets this
            // separator and the footer, and the total printed is 0.
            sbAllPlugins.AppendLine(Environment.NewLine + "------------------------------------------------------------------------------------------" + Environment.NewLine +Environment.NewLine);


            // Let settle some general info in order to have a more profesional final report:
            sbAllPlugins.AppendLine(NGApplicationManagerRes.K123Scan2Version + " " + Assembly.GetEntryAssembly().GetName().Version.ToString());
            // The creation stamp uses the current culture's default date and time format, while
            // the file name below uses a fixed pattern.
            sbAllPlugins.AppendLine(NGApplicationManagerRes.ReportCreated + " " + DateTime.Now.ToString());
            sbFinalString.AppendLine(NGApplicationManagerRes.K123Scan2ListOfSuppo_Message);
            sbFinalString.AppendLine("==================================================" + Environment.NewLine);
            // pluginCount is final at this point because the listing loop has already run.
            sbFinalString.AppendLine(NGApplicationManagerRes.TotalPlugIns + " " + pluginCount.ToString() + Environment.NewLine);
            sbFinalString.AppendLine(NGApplicationManagerRes.ToSearchForASpecific_Message + Environment.NewLine);
            sbFinalString.AppendLine(NGApplicationManagerRes.ToPrintThisReportCli_Message + Environment.NewLine);
            // Appending the listing after the summary puts the header lines above the body even
            // though the body was built first.
            sbFinalString = sbFinalString.Append(sbAllPlugins);

            // and save it to file and open it
            try
            {
                // The name is a resource prefix plus "yyyy.MM.dd_HH-mm-ss.txt", so two reports in
                // the same second share a name and the older file is deleted first; the folder and
                // name are joined with no separator, so ScannerPluginListPath must end with one
                // itself.
                string reportName = NGApplicationManagerRes.K123ScanScannersPlu_Message + DateTime.Now.ToString("yyyy.MM.dd") + "_" +
                                    DateTime.Now.ToString("HH-mm-ss") + ".txt";
                if (File.Exists(Paths.ScannerPluginListPath + reportName))
                    File.Delete(Paths.ScannerPluginListPath + reportName);
                File.WriteAllText(Paths.ScannerPluginListPath + reportName, sbFinalString.ToString());
                // Notepad is started with the path and not waited for; if it cannot start, the
                // catch still returns FAIL_FILE_CREATE_ERROR even though the file was already
                // written.
                Process.Start("notepad.exe", Paths.ScannerPluginListPath + reportName);
            }
            catch (Exception ex)
            {
                // Naming, deleting, writing and launching all map to this one code; exceptions
                // while building the text above the try are not caught here.
                return GlobalEnumerations.IOReturnCodes.FAIL_FILE_CREATE_ERROR;
            }

            return GlobalEnumerations.IOReturnCodes.SUCCESS_SHOW_PLUGIN_LIST;
        }

        /// <summary>
        /// This method shows specific plugin attribs in table way format
        /// in order to be able to use this report by app developers to program 
        /// specific params, triggers and profiles.
        /// </summary>
        /// <param name="scanner"></param>
        /// <returns></returns>
        public GlobalEnumerations.IOReturnCodes ShowPluginAttribReport(Scanner scanner)
        {
            // Method variables decl.. and init..

            StringBuilder sb;
            // headerStr fixes the column widths; its length of 119 characters sets the separator
            // width and, minus 40, the indent of continuation lines.
            string headerStr;
            int sectionCount;
            // Keys encode the section order chosen below, and SortedDictionary enumerates them in
            // ascending order.
            SortedDictionary<int, RawParameterGroup> RawParamGrpCopyDic;
            int RawParamGrpCopyDicKey;

            // Method variables assigmnets..

            sb = new StringBuilder();
            headerStr = "";
            sectionCount = 1;
            RawParamGrpCopyDic = new SortedDictionary<int, RawParameterGroup>();
            RawParamGrpCopyDicKey = 1;

            // Method actions:
            // Writing a nice classic report
            sb.AppendLine("App Developer Report (List of programmable parameters)");
            sb.AppendLine();
            sb.AppendLine();
            sb.AppendLine("Plug-in Name             : " + scanner.Plugin.FullName);
            sb.AppendLine("Firmware Version         : " + scanner.Plugin.Firmware);
            sb.AppendLine("Release Date             : " + scanner.Plugin.ReleaseDate.ToShortDateString());
            sb.AppendLine();
            sb.Append("Supported Scanner Models : ");

            foreach (string model in scanner.Plugin.Models)
            {
                // Each model line ends with padding so the next model starts under the first one
                // after the label.
                sb.Append(model + Environment.NewLine + "                           ");
            }

            sb.AppendLine();

            // Widths are 1+14+1+40+1+5+1+15+1+40 = 119, so the range column begins at offset 79,
            // which is headerStr.Length - 40.
            headerStr = " " + "Attribute ID".PadRight(14) + " " + "Attribute Name".PadRight(40) + " " + "Type*".PadRight(5) + " " + "Default Value".PadRight(15) + " " + "Attribute Range".PadRight(40) ;
            sb.AppendLine();
            sb.AppendLine(headerStr);
            sb.AppendLine();

            var temp = scanner.RawParameterGroups;

            foreach (var KTemp in temp.Keys)
            {
                // Groups go into bands by key: CABLE gets the running counter n, SYMBOLOGIES
                // n*100, other groups n*10000 and GENERAL n*1000000. Example: GENERAL, CABLE, X,
                // SYMBOLOGIES in that order get 1000000, 2, 30000 and 400, and print as CABLE,
                // SYMBOLOGIES, X, GENERAL. Names are compared ignoring case under the current
                // culture.
                if (KTemp.Equals("CABLE", StringComparison.CurrentCultureIgnoreCase))
                {
                    RawParamGrpCopyDic.Add(RawParamGrpCopyDicKey,temp[KTemp]);
                }
                else if (KTemp.Equals("SYMBOLOGIES", StringComparison.CurrentCultureIgnoreCase))
                {
                    RawParamGrpCopyDic.Add(RawParamGrpCopyDicKey * 100, temp[KTemp]);
                }
                else if (KTemp.Equals("GENERAL", StringComparison.CurrentCultureIgnoreCase))
                {
                    RawParamGrpCopyDic.Add(RawParamGrpCopyDicKey * 1000000, temp[KTemp]);
                }
                else if (KTemp.Equals("root", StringComparison.CurrentCultureIgnoreCase))
                {
                    // The root group is left out and does not advance the counter.
                    continue;
                }
                else
                {
                    RawParamGrpCopyDic.Add(RawParamGrpCopyDicKey * 10000, temp[KTemp]);
                }

                // Advancing once per kept group keeps keys distinct within a band, so groups in
                // the same band keep their enumeration order.
                RawParamGrpCopyDicKey++;
            }

            foreach (var paramGroup in RawParamGrpCopyDic.Values)
            {
                // Section separators are as wide as the header line.
                sb.AppendLine("".PadRight(headerStr.Length, '-'));
                string groupName = " Section " + sectionCount.ToString() + " : " + paramGroup.Title;
                sb.AppendLine(groupName);
                sectionCount++;
                sb.AppendLine("".PadRight(headerStr.Length, '-'));
                // Receives the parsed numeric ID, which becomes the row's sort key.
                int tempIntValue = 0;
                StringBuilder tempStrBuilder = new StringBuilder();
                // Rows are keyed by numeric ID, so within a section ID 12 prints before 105,
                // whereas text order would put "105" first.
                SortedDictionary<int, string> tempStrDictionary = new SortedDictionary<int, string>();

                foreach (var param in paramGroup.Parameters)
                {
                    // Only parameters whose ID parses as an integer and whose type is not array
                    // 'A' are listed.
                    if (int.TryParse(param.ID, out tempIntValue) && param.ValueType != "A")
                    {
                        // IDs that start with "45" and are longer than four characters are left
                        // out, so "4501" is kept and "45012" is dropped.
                        if (!(param.ID.StartsWith("45") && param.ID.Length > 4))
                        {
                            tempStrBuilder.Clear();
                            // The row prefix is 1+14+1+40+1+6+1+15 = 79 characters, exactly where
                            // the range column starts, because the type cell is padded to 6 where
                            // the header uses 5 plus a separator.
                            tempStrBuilder.Append(" " + param.ID.PadRight(14) + " " + param.Name.PadRight(40) + " " + param.ValueType.PadRight(6) + " " + param.DefaultValue.Value.PadRight(15));

                            // RANGE parameters show spinner minimum, maximum and step on three
                            // lines; the second and third are indented by 119 - 40 = 79 spaces to
                            // sit in the range column.
                            if (param.UIType == "RANGE")
                            {
                                tempStrBuilder.AppendLine("Min  - " + param.SpinnerMin.ToString());
                                tempStrBuilder.AppendLine("".PadRight(headerStr.Length - 40) + "Max  - " + param.SpinnerMax.ToString());
                                tempStrBuilder.AppendLine("".PadRight(headerStr.Length - 40) + "Step - " + param.SpinnerStep.ToString());
                                tempStrBuilder.AppendLine();
                            }
                            else
                            {
                                // Other parameters list each allowed value as "[value] - caption";
                                // every line is followed by the same 79-space indent, which the
                                // newline after the loop closes.
                                foreach (var paraValue in param.ParaValues.Values)
                                {
                                    tempStrBuilder.AppendLine(("[" + paraValue.Value + "] - " + paraValue.Caption).PadRight(40));
                                    tempStrBuilder.Append("".PadRight(headerStr.Length - 40));
                                }

                                tempStrBuilder.Append(Environment.NewLine);
                            }

                            tempStrDictionary.Add(tempIntValue,tempStrBuilder.ToString());
                        }
                    }
                }

                // Rows come out in ascending numeric ID order within the section.
                foreach (var paramText in tempStrDictionary.Values)
                {
                    sb.Append(paramText);
                }
            }

            // The legend explains the one-letter codes shown in the Type column.
            sb.AppendLine("".PadLeft(headerStr.Length, '-'));
            sb.AppendLine("* \"Type\" Definitions");
            sb.AppendLine("".PadLeft(headerStr.Length, '-'));
            sb.AppendLine(" 'B'    Byte - unsigned char");
            sb.AppendLine(" 'C'    Char - signed byte");
            sb.AppendLine(" 'F'    Bit Flags");
            sb.AppendLine(" 'W'    WORD - short unsigned integer(16 bits)");
            sb.AppendLine(" 'I'    SWORD - short signed integer(16 bits)");
            sb.AppendLine(" 'D'    DWORD - long unsigned integer(32 bits)");
            sb.AppendLine(" 'L'    SDWORD - long signed integer(32 bits)");
            sb.AppendLine(" 'A'    Array");
            sb.AppendLine(" 'S'    String");
            sb.AppendLine(" 'X'    Action");
            sb.AppendLine();

            // and save it to file and open it
            try
            {
                // The name depends only on the plug-in name, so rerunning the report for the same
                // plug-in replaces the earlier file; unlike the plug-in list, this path gets an
                // explicit backslash between folder and name.
                string reportName = "App Developer Report _ " + scanner.Plugin.FullName + ".txt";
                if (File.Exists(Paths.AppDeveloperReportPath + @"\" + reportName))
                    File.Delete(Paths.AppDeveloperReportPath + @"\" + reportName);
                File.WriteAllText(Paths.AppDeveloperReportPath + @"\" + reportName, sb.ToString());
                Process.Start("notepad.exe", Paths.AppDeveloperReportPath + @"\" + reportName);
            }
            catch (Exception ex)
            {
                // Any failure while naming, deleting, writing or launching maps to this code, as
                // in ShowPluginList.
                return GlobalEnumerations.IOReturnCodes.FAIL_FILE_CREATE_ERROR;
            }

            // Returns the same success code as the plug-in list report.
            return GlobalEnumerations.IOReturnCodes.SUCCESS_SHOW_PLUGIN_LIST;
        }

        /// <summary>
        /// Checks availability, fetches the scanner, rejects a CORRUPTED one, attaches the version,
        /// creates config options, collects codec settings, then sets up the ADF, DLP, MDF and UDI
        /// categories in that order. Both an unavailable version and any exception in the try
        /// return a new Scanner in NOT_FOUND state, so callers check State rather than catch
        /// exceptions.
        /// </summary>
        public Scanner GetScanner(ScannerPlugInVersion SelectedScannerVersion)
        {
            // Unavailable versions return before the plug-in manager is called at all.
            if (!SelectedScannerVersion.IsAvailable)
                return new Scanner() {State = GlobalEnumerations.ScannerObjectStates.NOT_FOUND};
            try
            {
                // Scanner object obtained from the plugin
                Scanner tempScanner = this.pluginManager.GetScanner(SelectedScannerVersion);

                // Lets make sure that scanner object is usable. Exception in the scanner validation point
                if (tempScanner.State.Equals(GlobalEnumerations.ScannerObjectStates.CORRUPTED))
                    throw new Exception("Scanner Validation Error");

                // Plugin is set after validation so later code and the reports read name, firmware
                // and models from the selected version.
                tempScanner.Plugin = SelectedScannerVersion;

                // Called after Plugin is set and before any codec configuration.
                CreateConfigOptions(tempScanner);

                // Codecs are being defined regarding to their capabilty lists existance
                #region Codec Configuration
                string defaultADFVersion = "1.0";
                // These defaults stay in force when the PARAMETER capability or a given attribute
                // is absent.
                int ADFBuffSize = 200;
                int defaultADFMemChunkSize = 50;
                int defaultADFCriteriaMemChunkSize = 50;
                bool useSimpleDataFormat = false;
                bool supportSuffix2 = false;
                List<string> supportedADFCapabilityIDs = new List<string>();

                // The DLP version picks the parsing global data further down; the buffer size goes
                // to the DLP category.
                string defaultDLPVersion = "1.8";
                int DLPParseBuffSize = 100;

                // MDF, FlexiScript and build-block versions together select the MDF global data.
                string defaultMDFVersion = "2.00";
                string defaultFSVersion = "1.00";
                string defaultBBVersion = "1.00";
                int MDFDBuffSize = 100;
                bool isMDFSupported = false;

                // All three UDI version strings must match one loaded data set for UDI setup to
                // succeed.
                String defaultUdiVersion = "1.00";
                String defaultUdiFlexiscriptVersion = "1.00";
                String defaultUdiBuildblocksVersion = "1.00";
                int UdiBuffSize = 100;
                bool isUdiSupported = false;


                // Codec settings come only from the PARAMETER capability; without it every default
                // above is used and the trigger lookup nested below never runs.
                if (tempScanner.Capabilities.ContainsKey(GlobalEnumerations.NGScannerCapabilities.PARAMETER)) 
                {
                    foreach (var CaPItem in tempScanner.Capabilities[GlobalEnumerations.NGScannerCapabilities.PARAMETER].Capabilities)
                    {
                        if (CaPItem is Capability)
                        {
                            Capability cap = (Capability)CaPItem;
                            if (cap.ID == "ADF")
                            {
                                foreach (var AdfAttr in cap.Attributes)
                                {
                                    if (AdfAttr is NGSolutionGlobals.Attribute)
                                    {
                                        NGSolutionGlobals.Attribute attrString = (NGSolutionGlobals.Attribute)AdfAttr;

                                        switch (attrString.ID)
                                        {
                                            case "ADF-VERSION":
                                                // Keeps the first three characters, e.g. "1.0.7"
                                                // becomes "1.0"; a shorter value throws and the call
                                                // returns a NOT_FOUND scanner.
                                                defaultADFVersion = attrString.Value.Substring(0, 3);
                                                break;
                                            case "BUFF-SIZE":
                                                // int.TryParse writes 0 when parsing fails, and
                                                // these ADF cases do not restore their defaults, so
                                                // an unparsable value leaves 0 rather than 200 or
                                                // 50.
                                                int.TryParse(attrString.Value, out ADFBuffSize);
                                                break;
                                            case "ACTION-BUFF-SIZE-PER-RULE":
                                                int.TryParse(attrString.Value, out defaultADFMemChunkSize);
                                                break;
                                            case "CRITERIA-BUFF-SIZE-PER-RULE":
                                                int.TryParse(attrString.Value, out defaultADFCriteriaMemChunkSize);
                                                break;
                                            case "SIMPLE-DATA-FORMAT":
                                                // Exact, case-sensitive match: only "true" sets the
                                                // flag, "True" leaves it false.
                                                useSimpleDataFormat = attrString.Value == "true" ? true : false;
                                                break;
                                            case "SUPPORT-SUFFIX2":
                                                supportSuffix2 = attrString.Value == "true" ? true : false;
                                                break;
                                        }
                                    }
                                }
                            }

                            if (cap.ID == "DLP")
                            {
                                foreach (var DlpAttrib in cap.Attributes)
                                {
                                    if (DlpAttrib is NGSolutionGlobals.Attribute)
                                    {
                                        NGSolutionGlobals.Attribute attrString = (NGSolutionGlobals.Attribute) DlpAttrib;

                                        switch (attrString.ID)
                                        {
                                            case "DLP-VERSION":
                                                defaultDLPVersion = attrString.Value;
                                                break;
                                            case "DLP-BUFF-SIZE":

                                                // Unlike the ADF sizes, the DLP size goes back to
                                                // 100 when parsing fails.
                                                if (!int.TryParse(attrString.Value, out DLPParseBuffSize))
                                                    DLPParseBuffSize = 100;

                                                break;
                                        }
                                    }
                                }
                            }

                            if (cap.ID == "MDF")
                            {
                                foreach (var MdfAttr in cap.Attributes)
                                {
                                    if (MdfAttr is NGSolutionGlobals.Attribute)
                                    {
                                        NGSolutionGlobals.Attribute attrString = (NGSolutionGlobals.Attribute) MdfAttr;

                                        switch (attrString.ID)
                                        {
                                            case "MDF-VERSION":
                                                // Keeps the first four characters, e.g. "2.00.3"
                                                // becomes "2.00"; shorter values throw and end in
                                                // NOT_FOUND.
                                                defaultMDFVersion = attrString.Value.Substring(0,4);
                                                break;
                                            case "FLEXISCRIPT-VERSION":
                                                defaultFSVersion = attrString.Value.Substring(0, 4);
                                                break;
                                            case "BUILDBLOCK-VERSION":
                                                defaultBBVersion = attrString.Value.Substring(0, 4);
                                                break;
                                            case "MDF-BUFF-SIZE":
                                                if (!int.TryParse(attrString.Value, out MDFDBuffSize))
                                                    MDFDBuffSize = 100;
                                                break;
                                        }
                                    }
                                }

                                // MDF support is marked whenever the MDF capability is listed,
                                // whatever attributes it carries.
                                isMDFSupported = true;
                            }

                            if (cap.ID == "UDI")
                            {
                                foreach (var UdiAttr in cap.Attributes)
                                {
                                    if (UdiAttr is NGSolutionGlobals.Attribute)
                                    {
                                        NGSolutionGlobals.Attribute attrString = (NGSolutionGlobals.Attribute) UdiAttr;

                                        switch (attrString.ID)
                                        {
                                            case "UDI-VERSION":
                                                // UDI version strings are cut to four characters the
                                                // same way as the MDF ones.
                                                defaultUdiVersion = attrString.Value.Substring(0, 4);
                                                break;

                                            case "FLEXISCRIPT-VERSION":
                                                defaultUdiFlexiscriptVersion = attrString.Value.Substring(0, 4);
                                                break;

                                            case "BUILDBLOCK-VERSION":
                                                defaultUdiBuildblocksVersion = attrString.Value.Substring(0, 4);
                                                break;

                                            case "UDI-BUFF-SIZE":

                                                if (!int.TryParse(attrString.Value, out UdiBuffSize))
                                                    UdiBuffSize = 100;

                                                break;
                                        }
                                    }
                                }

                                // UDI support is marked whenever the UDI capability is listed.
                                isUdiSupported = true;

                            }
                        }
                    }

                    // This TRIGGER lookup sits inside the PARAMETER block, so
                    // TriggerParameterVersion is set only when both capabilities exist.
                    if (tempScanner.Capabilities.ContainsKey(GlobalEnumerations.NGScannerCapabilities.TRIGGER) )
                    {
                        foreach (var TrgCap in tempScanner.Capabilities[GlobalEnumerations.NGScannerCapabilities.TRIGGER].Capabilities)
                        {
                            if (TrgCap is Capability)
                            {
                                Capability cap = (Capability)TrgCap;
                                if (cap.ID == "PARAMETER-TRIGGER")
                                {
                                    // The foreach casts every attribute to Attribute, so unlike
                                    // the loops above it does not skip other entry types; a cast
                                    // failure ends in NOT_FOUND.
                                    foreach (NGSolutionGlobals.Attribute TrgCapAttr in cap.Attributes)
                                    {
                                         switch (TrgCapAttr.ID)
                                         {
                                             case "VERSION" :
                                                 tempScanner.TriggerParameterVersion = TrgCapAttr.Value;
                                                 break;
                                         }
                                    }
                                }
                            }
                        }
                    }

                }

                // Fills the decode image configuration before the data-formatting categories are
                // attached.
                SetSDISupportedCodeList(tempScanner);

                // Search for Scanner ADF Capabilities
                if (tempScanner.Capabilities.ContainsKey(GlobalEnumerations.NGScannerCapabilities.ADF))
                {
                    // Every ADF capability ID is collected and passed to both ADF initialisation
                    // and MDFCodec.Init.
                    foreach (var AdfCap in tempScanner.Capabilities[GlobalEnumerations.NGScannerCapabilities.ADF].Capabilities)
                    {
                        if (AdfCap is Capability)
                        {
                            Capability cap = (Capability)AdfCap;
                            supportedADFCapabilityIDs.Add(cap.ID);
                        }
                    }
                }

                // ADF setup runs when raw parameter "392" or "235" exists; otherwise the scanner
                // gets an ADFParaCat built from null.
                if (tempScanner.RawParameterDictionary.ContainsKey("392") || tempScanner.RawParameterDictionary.ContainsKey("235"))
                {
                    // Uses the version, capability IDs and buffer sizes gathered from the
                    // PARAMETER capability above.
                    ADFGlobalData adfData = ADFRuleMachine.Instance.InitialiseADF(defaultADFVersion, supportedADFCapabilityIDs, defaultADFMemChunkSize, defaultADFCriteriaMemChunkSize, ADFBuffSize);

                    // Here's default ADF Raw param was decoded and we are adding decoded Params to the
                    // scanner apps...
                    Dictionary<int, ADFRuleSet> ruleSets = new Dictionary<int, ADFRuleSet>();
                    // Starts with a single default rule set at index 0.
                    ruleSets.Add(0, new ADFRuleSet(0, NGApplicationManagerRes.DefaultSingle, ref adfData));

                    tempScanner.AddADFRules(new ADFParaCat(adfData));
                    tempScanner.ADFParameterCat.RuleSets = ruleSets;
                    // Prefix and suffix are marked required only when the simple data format
                    // attribute is "true" and raw parameter "235" exists.
                    tempScanner.ADFParameterCat.IsPrefixSuffixRequired = (useSimpleDataFormat && tempScanner.RawParameterDictionary.ContainsKey("235")) ? true : false;
                    tempScanner.ADFParameterCat.ADFSetting = GlobalEnumerations.DataFormattingSettings.DEFAULT;
                    tempScanner.ADFParameterCat.SupportSuffix2 = supportSuffix2;
                    tempScanner.ADFParameterCat.PrefixSuffixSetting = GlobalEnumerations.PrefixSuffixSettings.CONCATENATION;

                    // Each of prefix, suffix 1 and suffix 2 needs both parameters of its pair:
                    // prefix 99 and 105, suffix 1 98 and 104, suffix 2 100 and 106.
                    bool validSuffix1 = tempScanner.RawParameterDictionary.ContainsKey("98") && tempScanner.RawParameterDictionary.ContainsKey("104");
                    bool validSuffix2 = tempScanner.RawParameterDictionary.ContainsKey("100") && tempScanner.RawParameterDictionary.ContainsKey("106");
                    bool validPrefix = tempScanner.RawParameterDictionary.ContainsKey("99") && tempScanner.RawParameterDictionary.ContainsKey("105");

                    // Setting of the default Prefix
                    int keyCodeASCII;
                    // Lets the outer group loop stop once the inner loop matches; it is reset
                    // after each search so the next one starts fresh.
                    bool isFound = false;
                    if (validPrefix)
                    {
                        try
                        {
                            // The code is the digit at index 3 of the first trimmed value times
                            // 1000 plus the hex pair at index 2 of the second, e.g. "0x01" and
                            // "0x2A" give 1*1000 + 42 = 1042; any parse or substring failure falls
                            // back to 7013.
                            keyCodeASCII = Int32.Parse(tempScanner.RawParameterDictionary["99"].CurrentValue.Value.Trim().Substring(3, 1)) * 1000 + Convert.ToInt32(tempScanner.RawParameterDictionary["105"].CurrentValue.Value.Trim().Substring(2, 2), 16);
                        }
                        catch
                        {
                            keyCodeASCII = 7013;
                        }

                        // The first matching key code across all groups becomes both current and
                        // default prefix; if none matches, Prefix and PrefixDefault keep whatever
                        // ADFParaCat set.
                        foreach (ADFKeyCodeGroup group in tempScanner.ADFParameterCat.GlobalData.KeyCodeGroups.Values)
                        {
                            foreach (ADFKeyCode keyCode in group.KeyCodes.Values)
                            {
                                if (keyCode.KeyCodeASCII == keyCodeASCII)
                                {
                                    tempScanner.ADFParameterCat.Prefix = keyCode;
                                    tempScanner.ADFParameterCat.PrefixDefault = keyCode;
                                    isFound = true;
                                    break;
                                }
                            }
                            if (isFound) break;
                        }
                        isFound = false;
                    }

                    // Setting of the Suffix #1
                    if (validSuffix1)
                    {
                        try
                        {
                            // Same formula as the prefix, taken from parameters 98 and 104.
                            keyCodeASCII = Int32.Parse(tempScanner.RawParameterDictionary["98"].CurrentValue.Value.Trim().Substring(3, 1)) * 1000 + Convert.ToInt32(tempScanner.RawParameterDictionary["104"].CurrentValue.Value.Trim().Substring(2, 2), 16);
                        }
                        catch
                        {
                            keyCodeASCII = 7013;
                        }

                        // First match wins and sets both Suffix1 and Suffix1Default; no match
                        // leaves them as ADFParaCat set them.
                        foreach (ADFKeyCodeGroup group in tempScanner.ADFParameterCat.GlobalData.KeyCodeGroups.Values)
                        {
                            foreach (ADFKeyCode keyCode in group.KeyCodes.Values)
                            {
                                if (keyCode.KeyCodeASCII == keyCodeASCII)
                                {
                                    tempScanner.ADFParameterCat.Suffix1 = keyCode;
                                    tempScanner.ADFParameterCat.Suffix1Default = keyCode;
                                    isFound = true;
                                    break;
                                }
                            }
                            if (isFound) break;
                        }
                        isFound = false;
                    }

                    // Setting of the SUffix #2
                    if (validSuffix2 && tempScanner.ADFParameterCat.SupportSuffix2)
                    {
                        try
                        {
                            // Suffix 2 is read only when the SUPPORT-SUFFIX2 attribute was "true"
                            // as well; same formula, from parameters 100 and 106.
                            keyCodeASCII = Int32.Parse(tempScanner.RawParameterDictionary["100"].CurrentValue.Value.Trim().Substring(3, 1)) * 1000 + Convert.ToInt32(tempScanner.RawParameterDictionary["106"].CurrentValue.Value.Trim().Substring(2, 2), 16);
                        }
                        catch
                        {
                            keyCodeASCII = 7013;
                        }

                        foreach (ADFKeyCodeGroup group in tempScanner.ADFParameterCat.GlobalData.KeyCodeGroups.Values)
                        {
                            foreach (ADFKeyCode keyCode in group.KeyCodes.Values)
                            {
                                if (keyCode.KeyCodeASCII == keyCodeASCII)
                                {
                                    tempScanner.ADFParameterCat.Suffix2 = keyCode;
                                    tempScanner.ADFParameterCat.Suffix2Default = keyCode;
                                    isFound = true;
                                    break;
                                }
                            }
                            if (isFound) break;
                        }
                    }
                }
                else
                {
                    // The scanner always gets an ADF category object, even when ADF parameters are
                    // absent.
                    tempScanner.AddADFRules(new ADFParaCat(null));
                }

                // Initial setting of the DLP section Data Format Parser
                if (tempScanner.RawParameterDictionary.ContainsKey("646") && tempScanner.RawParameterDictionary.ContainsKey("645"))
                {
                    // DLP setup needs both "646" and "645"; the global data is chosen by the DLP
                    // version string.
                    DLParsingGlobalData dlpGlobalData = DLParsingCodec.GetDLParsingGlobalData(defaultDLPVersion);
                    DLParsingParaCat dlpParaCat = new DLParsingParaCat(tempScanner.RawParameterDictionary["645"], dlpGlobalData, DLPParseBuffSize);
                    tempScanner.AddDLParsingRules(dlpParaCat);

                    // The default from parameter 646 is applied after the category is attached to
                    // the scanner.
                    DLParsingCodec.SetDefault(dlpParaCat, tempScanner.RawParameterDictionary["646"].DefaultValue.Value);
                }
                else
                {
                    // Without both parameters the scanner still gets a DLP category, with null
                    // data and the configured buffer size.
                    tempScanner.AddDLParsingRules(new DLParsingParaCat(null, null, DLPParseBuffSize));
                }

                // Initial setting of the MDF Parser
                if (tempScanner.RawParameterDictionary.ContainsKey("834"))
                {
                    // Both the MDF and UDI specification files are resolved under this folder.
                    string mdfSpecsPath = Paths.ApplicationData;
                    if (isMDFSupported)
                    {
                        // Init runs on each GetScanner call that has MDF support, with the current
                        // ADF capability IDs and the manager's barcode list.
                        MDFCodec.Init(mdfSpecsPath + @"\Specifications\MDF\MDF_CODEC_DEF_1_0.xml", supportedADFCapabilityIDs,GetManager().GetBarcodeListForMDF());
                        
                        var mdfGlobalData = MDFCodec.GetMDFGlobalData(defaultMDFVersion, defaultFSVersion, defaultBBVersion);
                        // No matching version throws, and the catch below turns it into a
                        // NOT_FOUND scanner.
                        if (mdfGlobalData == null)
                        {
                            throw new ApplicationException("MDF Global data not found.");
                        }


                        // Rule sets come from raw parameters 882 to 890.
                        Dictionary<int, MDFRuleSet> ruleSets = GetMDFRuleSets(tempScanner, mdfGlobalData);

                        MDFParaCat mdfParaCat = new MDFParaCat(mdfGlobalData, ruleSets, MDFDBuffSize);

                        // Subscribing routes memory change notifications from this category to a
                        // handler on this manager.
                        mdfParaCat.MemoryChangeDelegateEvent += MemoryChangeDelegateEventRaiser;

                        tempScanner.SetMDFParaCat(mdfParaCat);
                    }

                    if (isUdiSupported)
                    {
                        // Loads every UDI data set version and keeps the one matching all three
                        // version strings; SingleOrDefault gives null for no match and throws for
                        // several, and both cases end in NOT_FOUND.
                        IUDIParsingGlobalData udiGlobalData = UDICodec.LoadUDIDataSetVersions(mdfSpecsPath + @"\Specifications\UDI\UDI_CODEC_DEF_1_0.xml")
                            .Values.Where(o => o.UDIVersionInfo.Version == defaultUdiVersion &&
                                               o.UDIVersionInfo.FlexiScriptVersion == defaultUdiFlexiscriptVersion &&
                                               o.UDIVersionInfo.BuildBlocksVersion == defaultUdiBuildblocksVersion).SingleOrDefault();

                        if (udiGlobalData == null)
                        {
                            throw new ApplicationException("UDI Global data not found.");
                        }

                        
                        var udiStandards = GetUDIStanderds(tempScanner, udiGlobalData);
                        var udiParaCat = new UDIParsingParaCat(udiGlobalData, udiStandards, UdiBuffSize);
                        // Subscribing routes memory change notifications from the UDI category to
                        // a handler on this manager.
                        udiParaCat.MemoryChangeDelegateEvent += UdiParaCat_MemoryChangeDelegateEvent;

                        tempScanner.SetUDIParaCat(udiParaCat);
                    }

                }
                else
                {
                    // Without parameter "834" both categories are cleared even if the MDF or UDI
                    // capability is listed.
                    tempScanner.SetMDFParaCat(null);
                    tempScanner.SetUDIParaCat(null);
                }
                #endregion Codec Configuration
                
                // Reset after configuration so the newly built scanner starts with no pending
                // cable change.
                tempScanner.IsCableSettingChanged = false;
                return tempScanner;
            }
            catch (Exception ex)
            {
                // Any exception discards the partly configured object and returns a fresh
                // NOT_FOUND scanner.
                return new Scanner() {State = GlobalEnumerations.ScannerObjectStates.NOT_FOUND};
            }
        }

        /// <summary>
        /// Builds the decode image list from raw parameter "1755": one DecodeImageType per option,
        /// with the option key as ID, its caption as barcode type and a decimal ID from
        /// GetDecimalID. The count entry is skipped, and without "1755" DecodeImageConfiguration is
        /// left untouched.
        /// </summary>
        static void SetSDISupportedCodeList(Scanner tempScanner)
        {
            if (tempScanner.RawParameterDictionary.ContainsKey("1755"))
            {
                tempScanner.DecodeImageConfiguration = new DecodeImageConfig();
                foreach (var codeOption in tempScanner.RawParameterDictionary["1755"].ParaValues)
                {
                    if (codeOption.Key != GlobalEnumerations.SlowestDecodeImageConfigFileOptions.SLOWEST_DECODE_IMAGE_CODETYPE_COUNT)
                    {
                        DecodeImageType tempDecodeImgTypeItem = new DecodeImageType()
                        {
                            ID = codeOption.Key,
                            BarcodeType = codeOption.Value.Caption,
                            Dec_ID = GetDecimalID(codeOption.Key)
                        };
                        tempScanner.DecodeImageConfiguration.AddDecodeImage(tempDecodeImgTypeItem);
                    }
                }
            }
        }
        /// <summary>
        /// Turns a space-separated list of "0x" hex parts into one decimal string, reading the
        /// parts in reverse. Example: "0x01 0x2A" reverses to "0x2A", "0x01", joins to "2A01" and
        /// returns "10753". Null, empty or space-free IDs return "", as does any parse failure.
        /// </summary>
        static private string GetDecimalID(string ID)
        {
            try
            {
                if (!string.IsNullOrEmpty(ID))
                {
                    if (ID.Contains(" "))
                    {
                        char[] listSeparator = { ' ' };
                        List<string> stringList = ID.Split(listSeparator[0]).ToList();
                        // Reversing makes the last part the most significant digits.
                        if (stringList.Count > 0) { stringList.Reverse(); }
                        // Parts without "0x" are dropped; Aggregate with an empty seed always
                        // yields a string, which is empty when no part qualifies and then fails to
                        // parse, returning "".
                        string idInHex = stringList.Where(component => component.Contains("0x")).Select(component => component.Replace("0x", "")).Aggregate("", (current, temp) => current + temp);
                        if (idInHex != null)
                        {
                            // Int64 holds up to 16 hex digits; longer input overflows and falls to
                            // the catch.
                            Int64 result = Int64.Parse(idInHex, System.Globalization.NumberStyles.HexNumber);
                            return result.ToString();
                        }
                    }
                }
                return "";
            }
            catch (Exception ex) { return ""; }
        }
        

        /// <summary>
        /// Adds one MDF rule set for each raw parameter from 882 to 890 that exists; the index is
        /// fixed per parameter, 882 to 0 through 890 to 8, labelled group 1 to 9. Missing
        /// parameters leave gaps, e.g. only 882 and 884 give keys 0 and 2. A null scanner returns
        /// null.
        /// </summary>
        private Dictionary<int, MDFRuleSet> GetMDFRuleSets(Scanner scnrObj, MDFGlobalData mdfGlobalData)
        {
            if (scnrObj == null)
            {
                return null;
            }

            // Stays empty when none of the nine parameters exist.
            Dictionary<int, MDFRuleSet> ruleSetsDict = new Dictionary<int, MDFRuleSet>();

            if (scnrObj.RawParameterDictionary.ContainsKey("882"))
            {
                ruleSetsDict.Add(0, new MDFRuleSet(false, 0, NGApplicationManagerRes.MDFGroup + " 1", ref mdfGlobalData, "882"));
            }
            if (scnrObj.RawParameterDictionary.ContainsKey("883"))
            {
                ruleSetsDict.Add(1, new MDFRuleSet(false, 1, NGApplicationManagerRes.MDFGroup + " 2", ref mdfGlobalData, "883"));
            }
            if (scnrObj.RawParameterDictionary.ContainsKey("884"))
            {
                ruleSetsDict.Add(2, new MDFRuleSet(false, 2, NGApplicationManagerRes.MDFGroup + " 3", ref mdfGlobalData, "884"));
            }
            if (scnrObj.RawParameterDictionary.ContainsKey("885"))
            {
                ruleSetsDict.Add(3, new MDFRuleSet(false, 3, NGApplicationManagerRes.MDFGroup + " 4", ref mdfGlobalData, "885"));
            }
            if (scnrObj.RawParameterDictionary.ContainsKey("886"))
            {
                ruleSetsDict.Add(4, new MDFRuleSet(false, 4, NGApplicationManagerRes.MDFGroup + " 5", ref mdfGlobalData, "886"));
            }
            if (scnrObj.RawParameterDictionary.ContainsKey("887"))
            {
                ruleSetsDict.Add(5, new MDFRuleSet(false, 5, NGApplicationManagerRes.MDFGroup + " 6", ref mdfGlobalData, "887"));
            }
            if (scnrObj.RawParameterDictionary.ContainsKey("888"))
            {
                ruleSetsDict.Add(6, new MDFRuleSet(false, 6, NGApplicationManagerRes.MDFGroup + " 7", ref mdfGlobalData, "888"));
            }
            if (scnrObj.RawParameterDictionary.ContainsKey("889"))
            {
                ruleSetsDict.Add(7, new MDFRuleSet(false, 7, NGApplicationManagerRes.MDFGroup + " 8", ref mdfGlobalData, "889"));
            }
            if (scnrObj.RawParameterDictionary.ContainsKey("890"))
            {
                ruleSetsDict.Add(8, new MDFRuleSet(false, 8, NGApplicationManagerRes.MDFGroup + " 9", ref mdfGlobalData, "890"));
            }

            return ruleSetsDict;
        }


        
    }

}
