/*
 * Handles SMS packages and SFD staging configurations for the application manager. EmailSMSPackage
 * saves a package into a temporary folder and hands it to the email client as an attachment.
 * GetSMSScannerDOM turns a package into a read-only Scanner parameter tree for display, and
 * GetNewSMSItem registers each row in the scanner's raw groups and dictionary. The two offline
 * list methods filter the locally installed plugin families. GetScannerFromSFDConfig loads an SFD
 * XML file into a Scanner built from a matching plugin version, and GetSFDScannerTreeFromPath
 * walks staging folders of .STGCFG files to build a parent-to-children tree.
 */
#region USING_DIRECTIVES
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Controls;
using System.Windows;
using System.Xml;
using NGApplicationManager.Properties;
using NGEmailClient;
using NGPluginManager;
using NGScannerCommunication;
using NGSMSPackage;
using NGSolutionGlobals;
using NGStatistics;
using NGSynapseCodec;
using NGVendor;
using NGWebServiceManager;
using Microsoft.Win32;
using System.Collections;
#endregion //USING_DIRECTIVES
namespace NGApplicationManager
{
    public partial class ApplicationManager :  ISFDApplicationManagerHelper, IScannerDataProvider
    {
        /// <summary>
        /// Returns true only when SaveSMSPackage reports Saved and SendEmail returns without
        /// throwing. Package.Filename is changed temporarily to name the attachment, and it is
        /// restored on every return path.
        /// </summary>
        public bool EmailSMSPackage(SMSPackage Package)
        {
            // The caller's file name is kept here so each exit can put it back after the rename at
            // the next step.
            string origFileName = Package.Filename;
            try
            {
                string FN = Path.GetFileNameWithoutExtension(Package.Filename);
                // A package that has no file on disk gets a generated name: the resource prefix,
                // the package name, an underscore, the current date in yyyy.MM.dd form, and
                // ".smspkg". For a package named Line1 this gives the prefix, then "Line1_", then
                // the date and the extension.
                if (!File.Exists(origFileName))
                    Package.Filename = Properties.NGApplicationManagerRes.SmsPackage + Package.Name + "_" + DateTime.Now.ToString("yyyy.MM.dd") + ".smspkg";
                // The name is computed again because Filename may have been replaced above; it
                // feeds both the body placeholder and the subject.
                FN = Path.GetFileNameWithoutExtension(Package.Filename);

                string messageBody = VendorInfo.GetText("sms-email-body");
                // The vendor text template must contain the %smsfilename% and %notes% tokens for
                // the file name and the notes to appear in the body.
                messageBody = messageBody.Replace("%smsfilename%", FN).Replace("%notes%", Package.Notes);

                // GetTempFileName creates an empty file. A directory with the same path plus
                // ".sms" is created beside it, so the attachment can keep the package's own file
                // name rather than a random temp name.
                string tempFile = Path.GetTempFileName();
                DirectoryInfo tempFolder = Directory.CreateDirectory(tempFile + ".sms");
                tempFile = tempFile + ".sms\\" + Path.GetFileName(Package.Filename);

                // A leftover file with the same name is removed first. If it cannot be deleted,
                // the method restores the name and reports failure.
                if (File.Exists(tempFile))
                {
                    try
                    {
                        File.Delete(tempFile);
                    }
                    catch (Exception ex)
                    {                        
                        Package.Filename = origFileName;
                        return false;
                    }
                }

                // The third argument to SaveSMSPackage is false. Any result other than Saved
                // counts as failure, and then no email is sent.
                bool saved = SaveSMSPackage(Package, tempFile, false) == GlobalEnumerations.IOReturnCodes.Saved;
                if (saved)
                {

                    // SendEmail gets an empty recipient list. The subject is made of the package
                    // name, a dash, the file name and a resource suffix, and the saved temp file
                    // is the only attachment.
                    EmailClient emailClient = new EmailClient();
                    ArrayList tempFiles = new ArrayList();

                    tempFiles.Add(tempFile);
                    emailClient.SendEmail(new ArrayList(), Package.Name + " - " + FN + " " + Properties.NGApplicationManagerRes.SmsPackageOptions, tempFiles, messageBody);

                }

                // The directory is deleted recursively together with the saved package.
                // ChangeExtension with null strips ".sms" and so gives back the empty file that
                // GetTempFileName created, which is then deleted too.
                tempFolder.Delete(true);
                File.Delete(Path.ChangeExtension(tempFolder.FullName, null));
                Package.Filename = origFileName;
                if (!saved)
                    return false;

            }
            catch (Exception ex)
            {
                // Any exception, including one from the email client or the cleanup, restores the
                // file name and returns false.
                Package.Filename = origFileName;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a Scanner that describes the package rather than a real device. Three top-level
        /// items are created, one for each category: SYMBOLOGIES, IMAGING and GENERAL. Each wraps a
        /// CATEGORY group, then an item, then a DEFAULT group, then an item pointing at the
        /// devices, logs or activation leaf group. Every value row is created through
        /// GetNewSMSItem, so it also lands in RawParameterGroups under its category.
        /// </summary>
        public Scanner GetSMSScannerDOM(SMSPackage Package)
        {
            Scanner tempScanner = new Scanner();
            tempScanner.ConfigName = Package.Name;
            
            // With no file name, the same dated name as in EmailSMSPackage is shown. Otherwise
            // only the file part of the path is kept.
            if (string.IsNullOrEmpty(Package.Filename))
                tempScanner.ConfigFileName = NGApplicationManager.Properties.NGApplicationManagerRes.SmsPackage + Package.Name + "_" + DateTime.Now.ToString("yyyy.MM.dd") + ".smspkg";
            else
                tempScanner.ConfigFileName = Path.GetFileName(Package.Filename);

            // Notes is trimmed directly, so a null Notes would throw here.
            tempScanner.Notes = Package.Notes.Trim();
            tempScanner.ConfigFileVersion = Package.Version;
            try
            {
                // An empty Filename makes FileInfo throw, and the catch then stores MinValue. For
                // a path that does not exist, LastWriteTime returns a fixed default time instead
                // of throwing.
                tempScanner.ConfigFileModifiedDate = new FileInfo(Package.Filename).LastWriteTime;
            }
            catch (Exception ex)
            {
                tempScanner.ConfigFileModifiedDate = DateTime.MinValue;
            }

            // The three leaf groups are created before the category loop so the loop can attach
            // them. The later sections then fill them through the same references.
            ParameterGroup deviceGroup = new ParameterGroup();
            deviceGroup.UIType = "DEFAULT";
            deviceGroup.Name = "DEV";
            deviceGroup.Title = NGApplicationManager.Properties.NGApplicationManagerRes.Devices;

            ParameterGroup LogGroup = new ParameterGroup();
            LogGroup.UIType = "DEFAULT";
            LogGroup.Name = "LOG";
            LogGroup.Title = NGApplicationManager.Properties.NGApplicationManagerRes.LogFiles;

            ParameterGroup eventGroup = new ParameterGroup();
            eventGroup.UIType = "DEFAULT";
            eventGroup.Name = "ACT";
            eventGroup.Title = NGApplicationManager.Properties.NGApplicationManagerRes.ActivationAndTrigger_Message;
            
            

            // The order of this array matches the switch below. Index 0 (SYMBOLOGIES) gets the
            // devices group, index 1 (IMAGING) gets the log group, and index 2 (GENERAL) gets the
            // activation group.
            string[] headerGroupName = new string[3] { Categories.SYMBOLOGIES.ToString(), Categories.IMAGING.ToString(), Categories.GENERAL.ToString() };

            for (int i = 0; i < 3; i++)
            {
                ParameterItem pMainItem = new ParameterItem();
                pMainItem.ItemType = GlobalEnumerations.NGItemTypes.Parameter;
                ParameterItem pGroupLevel0 = new ParameterItem();
                pGroupLevel0.ItemType = GlobalEnumerations.NGItemTypes.Parameter;
                ParameterItem pGroupLevel1 = new ParameterItem();
                pGroupLevel1.ItemType = GlobalEnumerations.NGItemTypes.Parameter;

                ParameterGroup stateGroup = new ParameterGroup();
                stateGroup.Name = headerGroupName[i];
                stateGroup.UIType = "CATEGORY";
                stateGroup.Title = "CAT" + i.ToString();

                stateGroup.Items.Add(pGroupLevel0);

                ParameterGroup statePGroup = new ParameterGroup();
                statePGroup.Name = headerGroupName[i];
                statePGroup.UIType = "DEFAULT";
                statePGroup.Title = "CAT-LEVEL" + i.ToString();             
                statePGroup.Items.Add(pGroupLevel1);
                // The CATEGORY group holds pGroupLevel0, which points at the DEFAULT group, which
                // holds pGroupLevel1. pGroupLevel1 receives its leaf in the switch after the chain
                // has already been added to the scanner.
                pGroupLevel0.Item = statePGroup;

                pMainItem.Item = stateGroup;
                tempScanner.ScannerParameters.Add(pMainItem);

                switch (i)
                {
                    case 0:
                        pGroupLevel1.Item = deviceGroup;
                        break;
                    case 1:
                        pGroupLevel1.Item = LogGroup;
                        break;
                    case 2:
                        pGroupLevel1.Item = eventGroup;
                        break;
                }

                // Clearing these locals does not detach anything, because the scanner's tree still
                // references the objects.
                pMainItem = null;
                pGroupLevel0 = null;
                stateGroup = null;                
            }
             
            // Numbers the device groups from 1, giving titles such as the DeviceGroup text
            // followed by " 1", then " 2" for the next rule.
            int devCount = 1;

            // These three keys must exist before any GetNewSMSItem call, because that method
            // indexes RawParameterGroups by Category.ToString().
            tempScanner.RawParameterGroups.Add(Categories.SYMBOLOGIES.ToString(), new RawParameterGroup("SYMBOLOGY", NGApplicationManager.Properties.NGApplicationManagerRes.DeviceGroups));
            tempScanner.RawParameterGroups.Add(Categories.IMAGING.ToString(), new RawParameterGroup("IMAGING", NGApplicationManager.Properties.NGApplicationManagerRes.LogFileSingle));
            tempScanner.RawParameterGroups.Add(Categories.GENERAL.ToString(), new RawParameterGroup("GENERAL", NGApplicationManager.Properties.NGApplicationManagerRes.ActivationAndTrigger_Message));           
          
            #region ACTIVATION GROUP

            List<string> groupTitles = new List<string>();
            #region Actovation And Trigger Group
            ParameterItem eventParameterItem = new ParameterItem();
            eventParameterItem.ItemType = GlobalEnumerations.NGItemTypes.Parameter;

            ParameterGroup stateEventGroup = new ParameterGroup();
            stateEventGroup.Title = Properties.NGApplicationManagerRes.Activation;
            stateEventGroup.UIType = "DEFAULT";

            // The operation mode row is created before any rule rows, so it takes the lowest ID
            // handed out by this method.
            stateEventGroup.Items.Add(GetNewSMSItem(NGApplicationManagerRes.SmsOperationMode, Package.ExecutionMode.Caption, tempScanner, Categories.GENERAL, NGApplicationManagerRes.Activation));

            eventParameterItem.Item = stateEventGroup;
            eventGroup.Items.Add(eventParameterItem); 

            #endregion

            // Each rule yields two groups. A device group goes into deviceGroup under SYMBOLOGIES,
            // and a trigger group goes into eventGroup under GENERAL, after the activation item
            // added above.
            foreach (SMSRule rule in Package.Rules)
            {
                // GROUP 1
                ParameterItem pItem = new ParameterItem();
                pItem.ItemType = GlobalEnumerations.NGItemTypes.Parameter;

                ParameterGroup stateGroup = new ParameterGroup();
                stateGroup.Title = NGApplicationManager.Properties.NGApplicationManagerRes.DeviceGroup + " " + devCount.ToString();
                // Each device group title is collected here with a trailing newline.
                groupTitles.Add(stateGroup.Title + Environment.NewLine);
                stateGroup.ShowTitle = true;
                stateGroup.UIType = "DEFAULT";               

                ParameterItem pItem1 = new ParameterItem();
                pItem1.ItemType = GlobalEnumerations.NGItemTypes.Parameter;

                ParameterGroup eventGroupTrg = new ParameterGroup();
                eventGroupTrg.Title = NGApplicationManager.Properties.NGApplicationManagerRes.DeviceGroup + " " + devCount.ToString() + " " + NGApplicationManagerRes.Triggers;
                eventGroupTrg.ShowTitle = true;
                eventGroupTrg.UIType = "DEFAULT";               

                // Plugin details are listed only when a plugin is set and available. Otherwise the
                // group holds a single not-selected plugin row.
                if (rule.Plugin != null && rule.Plugin.IsAvailable)
                {
                    stateGroup.Items.Add(GetNewSMSItem(NGApplicationManagerRes.PlugIn, rule.Plugin.Family + "-" + rule.Plugin.Name, tempScanner, Categories.SYMBOLOGIES, stateGroup.Title));
                    foreach (string model in rule.Plugin.Models)
                    {
                        // The row for the first model carries the SupportedModels label, and later
                        // models get a single-space label. The check compares values, so a later
                        // entry equal to the first model would also get the label.
                        stateGroup.Items.Add(GetNewSMSItem((rule.Plugin.Models[0] == model ? NGApplicationManagerRes.SupportedModels: " "), model, tempScanner, Categories.SYMBOLOGIES, stateGroup.Title));
                    }

                    stateGroup.Items.Add(GetNewSMSItem(NGApplicationManagerRes.ManagementProtocol, rule.ManagementProtocol.Caption, tempScanner, Categories.SYMBOLOGIES, stateGroup.Title));

                    if (rule.EnableConfigureScanner)
                        stateGroup.Items.Add(GetNewSMSItem(NGApplicationManagerRes.ConfigurationFile, Path.GetFileName(rule.ConfigFileSource), tempScanner, Categories.SYMBOLOGIES, stateGroup.Title));

                    // When DisableParameterBarcodeScanning is true, the value shown is the Enable
                    // text.
                    stateGroup.Items.Add(GetNewSMSItem(NGApplicationManagerRes.DisableParameterBarc_Message, rule.DisableParameterBarcodeScanning ? NGApplicationManagerRes.Enable : NGApplicationManagerRes.Disable, tempScanner, Categories.SYMBOLOGIES, stateGroup.Title));
                    
                    if(rule.EnableFirmwareDownload)                    
                        stateGroup.Items.Add(GetNewSMSItem(NGApplicationManagerRes.UpdateFirmwareTo, rule.Plugin.FullName + " (" + rule.Plugin.Firmware + ")", tempScanner, Categories.SYMBOLOGIES, stateGroup.Title));
                }
                else
                {
                    stateGroup.Items.Add(GetNewSMSItem(NGApplicationManagerRes.PlugIn, NGApplicationManagerRes.NotSelected, tempScanner, Categories.SYMBOLOGIES, stateGroup.Title));
                }

                eventGroupTrg.Items.Add(GetNewSMSItem(NGApplicationManagerRes.StartOfSmsService, rule.EventOnServiceStart ? NGApplicationManagerRes.Enable : NGApplicationManagerRes.Disable, tempScanner, Categories.GENERAL, eventGroupTrg.Title));
                eventGroupTrg.Items.Add(GetNewSMSItem(NGApplicationManagerRes.PowerUpCableConnect_Message, rule.EventOnScannerConnect ? NGApplicationManagerRes.Enable : NGApplicationManagerRes.Disable, tempScanner, Categories.GENERAL, eventGroupTrg.Title));
                // This trigger row reads the rule's GlobalData rather than a field on the rule
                // itself.
                eventGroupTrg.Items.Add(GetNewSMSItem(NGApplicationManagerRes.RunImmediately, rule.GlobalData.EventOnPackageDownload ? NGApplicationManagerRes.Enable : NGApplicationManagerRes.Disable, tempScanner, Categories.GENERAL, eventGroupTrg.Title));
                eventGroupTrg.Items.Add(GetNewSMSItem(NGApplicationManagerRes.DateAndTime, rule.EventOnDateTime ? NGApplicationManagerRes.Enable : NGApplicationManagerRes.Disable, tempScanner, Categories.GENERAL, eventGroupTrg.Title));
                if (rule.EventOnDateTime)
                {
                    // The pattern "d, MMMM, yyyy hh:mm tt" gives the day without a leading zero,
                    // the full month name, the year, and a 12-hour time with an AM/PM designator.
                    eventGroupTrg.Items.Add(GetNewSMSItem(NGApplicationManagerRes.StartTime, rule.OnDateTimeComplete.ToString("d, MMMM, yyyy hh:mm tt"), tempScanner, Categories.GENERAL, eventGroupTrg.Title));
                    // The recurrence row is skipped when the pattern value, lowercased, equals the
                    // No resource text.
                    if (rule.RecurrentPattern.Value.ToLower() != NGApplicationManagerRes.No)
                        eventGroupTrg.Items.Add(GetNewSMSItem(NGApplicationManagerRes.ReoccurrenceInterval_Message, rule.RecurrentPattern.Caption, tempScanner, Categories.GENERAL, eventGroupTrg.Title));
                }

                // Only at this point are the filled groups wrapped in items and added to the leaf
                // groups created before the category loop.
                pItem.Item = stateGroup;
                pItem1.Item = eventGroupTrg;
                deviceGroup.Items.Add(pItem);
                eventGroup.Items.Add(pItem1);

                // devCount is advanced after both groups are titled, so the device group and the
                // trigger group of one rule share the same number.
                devCount++;
            }

            #endregion
            #region LOG GROUP

            ParameterItem pLogItem1 = new ParameterItem();
            pLogItem1.ItemType = GlobalEnumerations.NGItemTypes.Parameter;

            ParameterGroup stateLogGroup = new ParameterGroup();
            // The log section is a single group whose title is a single space. Its first row
            // always states whether log generation is enabled.
            stateLogGroup.Title = " ";
            stateLogGroup.ShowTitle = true;
            stateLogGroup.UIType = "DEFAULT";

            stateLogGroup.Items.Add(GetNewSMSItem(NGApplicationManagerRes.GenerateLogFile, Package.EnableLogging ? NGApplicationManagerRes.Enable : NGApplicationManagerRes.Disable, tempScanner, Categories.IMAGING, " "));

            // The per-device, location, method and size rows appear only when package logging is
            // enabled.
            if (Package.EnableLogging)
            {
                foreach (SMSRule rule in Package.Rules)
                {
                    // Each rule contributes one row titled with its device name, so a rule with an
                    // empty DeviceName gives a row with an empty title.
                    stateLogGroup.Items.Add(GetNewSMSItem(rule.DeviceName, rule.EnableLogging ? NGApplicationManagerRes.LoggingEnabled : NGApplicationManagerRes.LoggingDisabled, tempScanner, Categories.IMAGING, " "));
                }

                stateLogGroup.Items.Add(GetNewSMSItem(NGApplicationManagerRes.LogFileLocation, Package.LogPath, tempScanner, Categories.IMAGING, " "));

                stateLogGroup.Items.Add(GetNewSMSItem(NGApplicationManagerRes.LogMethod, Package.LogMethod.Caption, tempScanner, Categories.IMAGING, " "));

                // The size is shown with a " KB" suffix, so a value of 512 is displayed as "512
                // KB".
                stateLogGroup.Items.Add(GetNewSMSItem(NGApplicationManagerRes.LogFileSize, Package.LogFileSize.ToString() + " KB", tempScanner, Categories.IMAGING, " "));
            }

            pLogItem1.Item = stateLogGroup;
            LogGroup.Items.Add(pLogItem1);

            #endregion

            return tempScanner;
        }

        /// <summary>
        /// Creates a read-only-looking row: a Property item wrapping a STRING Parameter whose
        /// current and default values are both Value. The ID is one more than the current
        /// dictionary count; with 5 entries the new ID is "6". Because each call adds exactly one
        /// entry, the IDs stay unique unless the dictionary is filled by other means. The parameter
        /// named Path holds a group title, not a file path, and it hides System.IO.Path inside this
        /// method.
        /// </summary>
        private ParameterItem GetNewSMSItem(string Name, string Value, Scanner targetScanner, Categories Category, string Path)
        {
            ParameterItem pGroup = new ParameterItem() { ItemType = NGSolutionGlobals.GlobalEnumerations.NGItemTypes.Property };

            Parameter param = new Parameter();
            param.ID = (targetScanner.RawParameterDictionary.Count + 1).ToString();
            param.Title = Name;
            param.AbsolutePath = Path;
            param.CurrentValue = new ParameterValue(Value, Value);
            param.DefaultValue = new ParameterValue(Value, Value);
            param.IsRealParameter = true;
            param.UIType = "STRING";
            param.Permission = "R W P";
            param.ValueType = "STRING";

            // The Category key must already exist in RawParameterGroups, otherwise the indexer
            // throws.
            targetScanner.RawParameterGroups[Category.ToString()].Parameters.Add(param);

            // Dictionary.Add throws if the ID is already present.
            targetScanner.RawParameterDictionary.Add(param.ID, param);
            pGroup.Item = param;
            return pGroup;
        }

        /// <summary>
        /// Returns the local plugin families whose name begins with MP6 or MP7, keyed by family
        /// name in sorted order. A duplicate family name would make Add throw, and nothing here
        /// catches that.
        /// </summary>
        public Dictionary<string, ScannerFamily> GetOfflineSFDSupportedScannerList()
        {
            List<ScannerFamily> availableScannerList = pluginManager.GetLocalPluginList();

            availableScannerList.Sort();

            Dictionary<string, ScannerFamily> validScannersList = new Dictionary<string, ScannerFamily>();
            foreach (ScannerFamily SF in availableScannerList)
            {
                if (SF.Name.StartsWith("MP6") || SF.Name.StartsWith("MP7"))
                {
                    validScannersList.Add(SF.Name, SF);

                    foreach (ScannerPlugIn plugin in SF.ScannerPlugInList)
                    {
                        // Each plugin's existing versions are passed back through AddPluginVersion
                        // one by one.
                        foreach (ScannerPlugInVersion version in plugin.ScannerPlugInVersionList.Values)
                        {
                            plugin.AddPluginVersion(version);
                        }
                    }
                }
            }
            return validScannersList;
        }

        /// <summary>
        /// Returns every local family except the names listed as SFD exception scanners. The listed
        /// names are included too when the registry value named by the settings equals "1". Any
        /// exception returns the families collected up to that point.
        /// </summary>
        public Dictionary<string, ScannerFamily> GetOfflineSFDUnsupportedScannerList()
        {
           
            List<ScannerFamily> availableScannerList = pluginManager.GetLocalPluginList();

            availableScannerList.Sort();

            Dictionary<string, ScannerFamily> validScannersList = new Dictionary<string, ScannerFamily>();
            try
            {
                string RegistrySettingPath = this.Resources.GetSettingNode("/appconfig/settings/scanners/registry-location");
                string RegistryEntryName = this.Resources.GetSettingNode("/appconfig/settings/scanners/show-exception-scanners-for-sfd");
                string ExceptionScanners = this.Resources.GetSettingNode("/appconfig/settings/scanners/exception-scanners-for-sfd");


                bool IsShowExceptionScanners = false;
                // Registry.GetValue returns null only when the key itself is missing. When the key
                // exists but the value does not, the second call returns the default "0". Only a
                // stored value whose text is exactly "1" enables the exception scanners.
                if (Microsoft.Win32.Registry.GetValue(RegistrySettingPath, RegistryEntryName, "0.0.0.0") == null)
                    IsShowExceptionScanners = false;
                else if (Microsoft.Win32.Registry.GetValue(RegistrySettingPath, RegistryEntryName, "0").ToString() == "1")
                    IsShowExceptionScanners = true;


                string[] ExceptionScannerList;
                // A comma-separated setting such as "A, B" becomes the entries "A" and "B".
                // Without a comma, the whole trimmed setting is the single entry, so an empty
                // setting excludes no real family.
                if (ExceptionScanners.Contains(","))
                    ExceptionScannerList = ExceptionScanners.Split(',').Select(s => s.Trim()).ToArray();
                else
                {
                    ExceptionScannerList = new string[1];
                    ExceptionScannerList[0] = ExceptionScanners.Trim();
                }

                foreach (ScannerFamily SF in availableScannerList)
                {
                    // A family is kept when its exact name is not in the exception list, or when
                    // the registry flag is set.
                    if(ExceptionScannerList == null || 
                        !ExceptionScannerList.Contains(SF.Name) || IsShowExceptionScanners)
                    {

                        validScannersList.Add(SF.Name, SF);

                        foreach (ScannerPlugIn plugin in SF.ScannerPlugInList)
                        {
                            foreach (ScannerPlugInVersion version in plugin.ScannerPlugInVersionList.Values)
                            {
                                plugin.AddPluginVersion(version);
                            }

                        }

                    }
                }
                return validScannersList;
            }
            catch (Exception ex)
            {
                return validScannersList;
            }
        }
        /// <summary>
        /// Pipeline: read the file header, load the XML, choose a plugin version, build a Scanner
        /// from it, apply the attribute values, decode the buffer, then parse the optional ADF, DLP
        /// and MDF/UDI sections. Failures come back as Scanner objects carrying a State instead of
        /// exceptions.
        /// </summary>
        public Scanner GetScannerFromSFDConfig(string FilePath, bool UpdateRecentFilelist)
        {
            try
            {
                ScannerFileItem item = Get123Scan2FileInfo(FilePath, GlobalEnumerations.FileTypes.SFD_FILE);
                // A null header from Get123Scan2FileInfo means the file is not a readable SFD
                // file. In that case the path is kept as ConfigFileName for the caller.
                if (item == null)
                    return new Scanner("", "", "") { ConfigFileName = FilePath, State = GlobalEnumerations.ScannerObjectStates.UnSupported };

                XmlDocument attrListDocument = new XmlDocument();
                // With no resolver, the XmlDocument does not fetch external DTDs or entities while
                // loading the file.
                attrListDocument.XmlResolver = null;

                attrListDocument.Load(FilePath);

                Scanner targetScanner;
                GlobalEnumerations.PluginStates state = GlobalEnumerations.PluginStates.NOT_AVAIL_NOT_USED;

                XmlElement root = attrListDocument.DocumentElement;

                // The exact model and firmware are tried first, then the latest version for that
                // model. The state is AVAIL_BUT_NOT_USED for an exact match and NOT_AVAIL_BUT_USED
                // when the fallback is used. If neither version is available, a PluginNotAvailable
                // scanner is returned.
                ScannerPlugInVersion spversion = GetScannerPluginVersion(item.Model, item.Firmware);
                if (!spversion.IsAvailable)
                {
                    spversion = GetLatestScannerPluginVersion(item.Model, item.Firmware);
                    if (!spversion.IsAvailable)
                    {
                        return new Scanner() { State = GlobalEnumerations.ScannerObjectStates.PluginNotAvailable };
                    }
                    state = GlobalEnumerations.PluginStates.NOT_AVAIL_BUT_USED;
                }
                else
                    state = GlobalEnumerations.PluginStates.AVAIL_BUT_NOT_USED;

                targetScanner = GetScanner(spversion);
                targetScanner.PluginState = state;
                try
                {
                    targetScanner.ConfigFileModifiedDate = new FileInfo(FilePath).LastWriteTime;
                }
                catch (Exception ex)
                {
                    targetScanner.ConfigFileModifiedDate = DateTime.MinValue;
                }

                #region GET ALL PARAMETERS

                // Each attrib_list child needs id and value children, otherwise the null
                // dereference falls to the outer catch as UnSupported. IDs unknown to the plugin
                // are skipped.
                foreach (XmlNode node in root.SelectNodes("attrib_list/*"))
                {
                    string pid = node.SelectSingleNode("id").InnerText;
                    if (targetScanner.RawParameterDictionary.ContainsKey(pid))
                    {
                        // For type "F", the text "true" in any letter case becomes "1", and every
                        // other value becomes "0".
                        if (targetScanner.RawParameterDictionary[pid].ValueType == "F")
                            targetScanner.RawParameterDictionary[pid].SetCurrentValue(node.SelectSingleNode("value").InnerText.ToLower() == "true" ? "1" : "0");
                        else
                            targetScanner.RawParameterDictionary[pid].SetCurrentValue(node.SelectSingleNode("value").InnerText);
                    }

                    // This value is padded to 16 characters, cut to 16, and then trimmed. A
                    // 20-character name keeps its first 16 characters, and a short name is only
                    // trimmed.
                    if (pid == "616")
                    {
                        targetScanner.ConfigName = node.SelectSingleNode("value").InnerText;                        
                        targetScanner.ConfigName = targetScanner.ConfigName.PadRight(16, ' ').Substring(0, 16).Trim();
                    }
                }

                // Decoding runs after all values are applied and outside any inner try. A
                // BufferDecodingFailedException therefore reaches the InvalidBufferFormat handler
                // below.
                if (targetScanner.RawParameterDictionary.ContainsKey("135"))
                    DecodeSynapseBuffer(targetScanner, targetScanner.RawParameterDictionary["135"].CurrentValue.Value);

                #endregion
                #region Print Layout, ADF Parameters, DLP, MDF & UDI

                // The ADF, DLP and MDF/UDI stages each have their own empty catch. A failure in
                // one stage leaves the others and the returned scanner unaffected.
                try
                {
                    if (targetScanner.RawParameterDictionary.ContainsKey("392") || targetScanner.RawParameterDictionary.ContainsKey("235"))
                    {
                        processADF(targetScanner);
                        if (targetScanner.RawParameterDictionary.ContainsKey("392"))
                        {
                            foreach (ADFRuleSet ruleSet in targetScanner.ADFParameterCat.RuleSets.Values)
                                foreach (ADFRule Rule in ruleSet.Rules)
                                    Rule.Name = NGApplicationManagerRes.Untitled; //To overwrite existing rule name existing on Desktop   
                        }
                    }
                }
                catch (Exception ex)
                {
                }

                try
                {
                    if (targetScanner.RawParameterDictionary.ContainsKey("646"))
                    {
                        processDLP(targetScanner);                        
                            foreach (DLParsingRule DLRule in targetScanner.DLParsingParameterCat.Rules)
                                DLRule.RuleName = NGApplicationManagerRes.Untitled; //To overwrite existing rule name existing on Desktop                       
                    }
                }
                catch (Exception ex)
                {
                }

                try
                {
                    //MDF/UDI

                    XmlNode ndAttr = root.SelectSingleNode("multicode");
                    // A multicode node takes precedence. The udi node is looked at only when
                    // multicode is absent, and each is extracted only if the scanner supports it.
                    if (ndAttr != null)
                    {
                        if(targetScanner.IsMDFSupported)
                            ExtractMulticodeFromFile(ndAttr, ref targetScanner);                          
                    }
                    else
                    {
                        ndAttr = root.SelectSingleNode("udi");
                        if (ndAttr != null && targetScanner.IsUDISupported)
                            ExtractUdiFromFile(ndAttr, ref targetScanner);                      
                    }
                }
                catch (Exception ex)
                {
                }

                

                #endregion
                // The flag is cleared after loading, so values applied from the file are not
                // reported as a cable setting change.
                targetScanner.IsCableSettingChanged = false;

                return targetScanner;                
            }
            catch (NGSynapseCodec.BufferDecodingFailedException)
            {
                return new Scanner() { State = GlobalEnumerations.ScannerObjectStates.InvalidBufferFormat };
            }
            catch (Exception e)
            {
                return new Scanner("", "", "") { ConfigFileName = FilePath, State = GlobalEnumerations.ScannerObjectStates.UnSupported };
            }
        
        }
        /// <summary>
        /// Maps each main staging scanner to a list holding itself followed by its sibling configs.
        /// The selected path can be a single staging folder, a flat folder of .STGCFG files, or a
        /// folder containing "Staging_Files-*" folders, directly or under the default staging
        /// subpaths. Any exception returns what was collected so far.
        /// </summary>
        public Dictionary<RSMScanner, List<RSMScanner>> GetSFDScannerTreeFromPath(string Filepath)
        {
            Dictionary<RSMScanner, List<RSMScanner>> tempCollection = new Dictionary<RSMScanner, List<RSMScanner>>();

            try
            {
                List<string> folderCollection = new List<string>();

                if (!Directory.Exists(Filepath))
                    return tempCollection;

                if (Directory.GetFiles(Filepath, "*" + ".STGCFG").Count() > 0)
                {
                    string lastDir = Path.GetFileName(Filepath); //selected device should be the directory name.
                    // "Staging_Files-" is 14 characters long, so Substring(14) leaves the device
                    // name. For a folder "Staging_Files-DS1", the main file is DS1.STGCFG.
                    if (lastDir.Length > 14)
                    {
                        string deviceName = Path.GetFileName(lastDir).Substring(14);
                        if (File.Exists(Filepath + "\\" + deviceName + ".STGCFG"))
                        {
                            folderCollection.Add(Filepath);
                        }
                    }

                    // If the folder is not a staging folder itself, each .STGCFG file becomes its
                    // own key whose list holds only itself. The ContainsKey check guards against
                    // adding the same key twice.
                    if (folderCollection.Count == 0)
                    {
                        //This is the filepath Directly selected after clicking on directory folder.
                        foreach (string filename in Directory.GetFiles(Filepath, "*" + ".STGCFG"))
                        {
                            RSMScanner tscanner = getSFDScannerTreeItem(filename);
                            if (tscanner != null)
                            {
                                if (!tempCollection.ContainsKey(tscanner))
                                {
                                    tempCollection.Add(tscanner, new List<RSMScanner>());
                                }
                                tempCollection[tscanner].Add(tscanner);
                            }
                        }
                        return tempCollection;
                    }

                }
                if (folderCollection.Count == 0)
                {
                    // If there are no staging folders at this level, the default staging subpath
                    // is tried, then the older one, before searching again.
                    if (Directory.GetDirectories(Filepath, "Staging_Files-" + "*.*").ToList().Count == 0)
                    {
                        //check if default path can be added.
                        if (Directory.Exists(Filepath + GlobalConstants.STAGING_FLASH_DRIVE_STAGING_FILEPATH))
                            Filepath = Filepath + GlobalConstants.STAGING_FLASH_DRIVE_STAGING_FILEPATH;
                        else if (Directory.Exists(Filepath + GlobalConstants.STAGING_FLASH_DRIVE_STAGING_FILEPATH_OLD))
                            Filepath = Filepath + GlobalConstants.STAGING_FLASH_DRIVE_STAGING_FILEPATH_OLD;

                    }
                    folderCollection.AddRange(Directory.GetDirectories(Filepath, "Staging_Files-" + "*.*"));
                }

                foreach (string FolderPath in folderCollection)
                {
                    // Every entry in folderCollection matched the 14-character prefix or was
                    // checked above, so this Substring does not run past the end of the name.
                    string deviceName = Path.GetFileName(FolderPath).Substring(14);
                    List<RSMScanner> previousScannerData = new List<RSMScanner>();

                    string mainFile = FolderPath + "\\" + deviceName + ".STGCFG";

                    // A folder whose main file is missing or unreadable is skipped entirely.
                    RSMScanner previousScanner = getSFDScannerTreeItem(mainFile);

                    if (previousScanner != null)
                    {
                        previousScannerData.Add(previousScanner);
                        // The main scanner is Id 1 with ParentScannerID 0. Siblings are numbered
                        // from 2 and point at parent 1, so IDs repeat across folders.
                        int devID = 2;

                        foreach (string sFileName in Directory.GetFiles(FolderPath, "*" + ".STGCFG"))
                        {
                            // Activity holds the main file's path, so the main file is excluded
                            // from the siblings by a case-insensitive comparison.
                            if (sFileName.ToUpper() == (previousScanner.Activity).ToUpper())
                                continue;
                            ScannerFileItem item = Get123Scan2FileInfo(sFileName, GlobalEnumerations.FileTypes.SFD_FILE);
                            if (item != null)
                            {
                                RSMScanner tempScanner = new RSMScanner(item.SerialNumber, item.Model, IPAddress.Loopback);
                                tempScanner.PlugIn = item.Plugin;
                                tempScanner.Id = devID++;
                                tempScanner.ConfigName = item.ConfigName;
                                tempScanner.ParentScannerID = 1;
                                tempScanner.Activity = sFileName;

                                previousScannerData.Add(tempScanner);
                                tempScanner = null;
                            }
                        }
                        // A duplicate key would throw here and end the walk through the outer
                        // catch.
                        tempCollection.Add(previousScanner, previousScannerData);
                    }
                }
            }
            catch (Exception e)
            {
            }
            return tempCollection;
        }

        /// <summary>
        /// Returns null for a missing or unreadable file. Otherwise it returns a parent-level entry
        /// (Id 1) whose Activity records the file path.
        /// </summary>
        private RSMScanner getSFDScannerTreeItem(string configPath)
        {
            if (!File.Exists(configPath))
                return null;

            ScannerFileItem item = Get123Scan2FileInfo(configPath, GlobalEnumerations.FileTypes.SFD_FILE);
            if (item == null)
                return null;

            return new RSMScanner(item.SerialNumber, item.Model, IPAddress.Loopback) { PlugIn = item.Plugin, ParentScannerID = 0, Id = 1, ConfigName = item.ConfigName, Activity = configPath };
        }


        /* Get stand alone SMS Package */
        public SMSPackage GetSFDPackage()
        {
            // The package from the package manager is marked as saved before it is returned.
            SMSPackage package = smsPackageManager.GetSMSPackage();
            package.GlobalData.IsSaved = true;           
            return package;
        }



    }
}
