using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Collections.Generic;

using NGSolutionGlobals;
using NGApplicationManager.Properties;
using System.IO;
using System.Reflection;
using System;
using NGPluginManager;

namespace NGApplicationManager
{
    #region Classes

    #region ApplicationResource Class
    /// <summary>
    /// Singleton holding two XML documents. AppConfig.xml on disk is the user copy, and it is the
    /// only one written back. AppConfigInternal.xml is always read from the embedded resource, and
    /// its settings win over the user copy on every read.
    /// </summary>
    public class ApplicationResource
    {
        #region AppSettings Variables

        private XmlElement _Settings;
        private XmlElement _SettingsInternal;

        private static ApplicationResource _AppResource;

        private XmlDocument _AppConfig = new XmlDocument();
        private XmlDocument _AppConfigInternal = new XmlDocument();
        private ParaModifier _ParameterModifer;
        /// <summary>
        /// Holds all the preferences, as read from the master file.  Will be used by the preference system
        /// to determine what items to set/compare and store in a flat list.
        /// </summary>
        private List<ParameterItem> _Preferences;

        /// <summary>
        /// A flat list of preferences, it is matched by parameter name to elements in the _Preferences object.
        /// </summary>
        private Dictionary<string, Parameter> _FlatParameterlist = new Dictionary<string, Parameter>();

        public List<ParameterItem> Preferences
        {
            get { return _Preferences; }
            set { _Preferences = value; }
        }

        #endregion AppSettings Variables

        #region Public AppSettings Methods
        public void PreferencesSetDefaults()
        {
            // _Preferences is null until InitializePreferences has run.
            if (_Preferences == null)
            {
                throw new Exception(NGApplicationManagerRes.SettingsNotInitializ_Message);
            }

            foreach (Parameter item in _FlatParameterlist.Values)
            {
                item.SetCurrentValue(item.DefaultValue.Value);
            }
        }

        public Dictionary<string, Parameter> PreferencesDictionary
        {
            get { return _FlatParameterlist; }
        }

        public string PreferenceGet(string id)
        {
            // The id is trimmed before lookup, and an unknown id returns an empty string. A null
            // id throws.
            if (_FlatParameterlist.ContainsKey(id.Trim()))
            {
                return _FlatParameterlist[id.Trim()].CurrentValue.Value;
            }
            else
            {
                return "";
            }
        }

        public bool PreferencesSave()
        {
            if (_Preferences == null)
            {
                throw new Exception(NGApplicationManagerRes.SettingsNotInitializ_Message);
            }

            try
            {
                // A missing app-preferences node throws here, and the catch turns that into false.
                // RemoveAll also strips the node's attributes.
                XmlNode preferences = _AppConfig.SelectSingleNode(@"/appconfig/settings/app-preferences");
                //clear the xml file of the old entries.
                preferences.RemoveAll();

                // Each parameter is written as a parameter element holding the current value, with
                // the parameter ID in its id attribute.
                foreach (Parameter item in _FlatParameterlist.Values)
                {
                    XmlElement parameter = _AppConfig.CreateElement("parameter");
                    XmlAttribute paraAttribute = _AppConfig.CreateAttribute("id");
                    parameter.InnerText = item.CurrentValue.Value;
                    paraAttribute.Value = item.ID;
                    parameter.Attributes.Append(paraAttribute);

                    preferences.AppendChild(parameter);
                }

                // The result of writing the whole user document to disk is returned.
                return this.Save();
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion Public AppSettings Methods

        /// <summary>
        /// Returns the single shared instance, creating it on first use
        /// </summary>
        public static ApplicationResource GetManager()
        {
            // Creation is lazy. If the constructor throws, _AppResource stays null and the next
            // call tries to build the instance again.
            if (_AppResource == null)
                _AppResource = new ApplicationResource();
            
            return _AppResource;
        }


        /// <summary>
        /// Class Constructor
        /// </summary>
        private ApplicationResource()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();

            // On first run, the user file is seeded from the embedded AppConfig.xml, so a later
            // load always finds a file.
            if(!File.Exists(Paths.App + "\\AppConfig.xml"))
            {
                using (FileStream stream = File.Create(Paths.App + "\\AppConfig.xml"))
                {
                    using (Stream file = assembly.GetManifestResourceStream(assembly.GetName().Name + ".AppConfig.xml"))
                    {
                        file.CopyTo(stream);
                    }
                }
            }
            XmlReader configReader = null;
            try
            {
                configReader = XmlReader.Create(Paths.App + "\\AppConfig.xml");
                using (Stream file = assembly.GetManifestResourceStream(assembly.GetName().Name + ".AppConfigInternal.xml"))
                {
                    XmlReader internalReader = XmlReader.Create(file);
                    _AppConfigInternal.Load(internalReader);
                }
                _AppConfig.Load(configReader);
                configReader.Close();

                // Both documents must be loaded before this check because it compares their root
                // version attributes. On failure, AppConfig.xml is overwritten with the embedded
                // default and reloaded, so every user setting in it is lost.
                if(!isConfigFileCompatible())
                {
                    MessageBox.Show("Configuration file format have changed. Some user settings may reset to defaults", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    using (FileStream stream = File.Create(Paths.App + "\\AppConfig.xml"))
                    {
                        using (Stream file = assembly.GetManifestResourceStream(assembly.GetName().Name + ".AppConfig.xml"))
                        {
                            file.CopyTo(stream);
                        }
                    }
                    configReader = XmlReader.Create(Paths.App + "\\AppConfig.xml");
                    _AppConfig.Load(configReader);
                    configReader.Close();
                }

                // XmlElement's indexer returns null if there is no settings child. The GetSetting
                // methods then catch the resulting exception and return their empty result.
                _Settings = _AppConfig.DocumentElement["settings"];
                _SettingsInternal = _AppConfigInternal.DocumentElement["settings"];

                _ParameterModifer = new ParaModifier(this._AppConfigInternal.SelectSingleNode("/appconfig/settings/preference/parameter-mods"));
            }
            catch(Exception)
            {
                if (configReader != null)
                    configReader.Close();
                System.Windows.Forms.MessageBox.Show(NGApplicationManagerRes.ApplicationConfigura_Message2, NGApplicationManagerRes.ApplicationConfigura_Message1, MessageBoxButtons.OK, MessageBoxIcon.Error);
                System.Windows.Forms.Application.Exit();
                // Application.Exit does not stop this constructor. Rethrowing keeps the half-built
                // instance from being stored in _AppResource, and GetManager's caller receives the
                // exception.
                throw;
            }
        }

        private bool isConfigFileCompatible()
        {
            try
            {
                string internalVersion = this._AppConfigInternal["appconfig"].Attributes["version"].Value;
                string aConfigVersion;
                // The user file counts as unversioned only when the root has no attributes at all.
                // A root with other attributes but no version throws, which the catch turns into
                // false.
                if(this._AppConfig["appconfig"].Attributes.Count == 0)
                {
                    // Fist version of AppConfig file didn't have a version attribute, default to 1.0.0.0
                    aConfigVersion = "1.0.0.0";
                }
                else
                {
                    aConfigVersion = this._AppConfig["appconfig"].Attributes["version"].Value;
                }

                if(string.IsNullOrEmpty(internalVersion) || string.IsNullOrEmpty(aConfigVersion))
                {
                    return false;
                }

                Version newVersion;
                if(!Version.TryParse(internalVersion, out newVersion))
                {
                    return false;
                }

                Version oldVersion;
                if(!Version.TryParse(aConfigVersion, out oldVersion))
                {
                    return false;
                }

                return oldVersion >= newVersion;
            }
            catch
            {
                // Catch all, returning false
                return false;
            }
        }

        /// <summary>
        /// Reads the preferences from the AppConfigInternal file and registers them with the plugin Manager.
        /// </summary>
        public void InitializePreferences(PluginManager pluginManager)
        {
            //read data in.
            XmlNodeList appPreferencesMaster = this._AppConfigInternal.SelectNodes("child::appconfig/child::settings/child::app-preferences-master/child::*");
            // Preference definitions come only from the internal document. User values are layered
            // on afterwards by id.
            _Preferences = pluginManager.ReadParameters(appPreferencesMaster);
            this.readParametersToList(this._Preferences);

            XmlNodeList userSettings = this._AppConfig.SelectNodes(@"/appconfig/settings/app-preferences/child::*");
            //Apply user settings
            foreach (XmlNode item in userSettings)
            {
                // An entry without an id attribute throws. Ids absent from the master list are
                // ignored, so they disappear at the next PreferencesSave, which rebuilds the
                // section from the flat list.
                if (_FlatParameterlist.ContainsKey(item.Attributes["id"].Value))
                {
                    // InnerXml is used, so any markup inside the user entry is passed on as text.
                    _FlatParameterlist[item.Attributes["id"].Value].SetCurrentValue(item.InnerXml);
                }
            }
        }
        /// <summary>
        /// Reads the preferences from the list and adds them to a flattened list for easy access.
        /// </summary>
        /// <param name="preferenceItemTree"></param>
        private void readParametersToList(List<ParameterItem> preferenceItemTree)
        {
            //iterate through the list
            foreach (ParameterItem item in preferenceItemTree)
            {
                //test if the element contains a parameter group
                //this element is either a parameter or a preference group.
                if (item.Item is Parameter)
                {
                    // Ids must be unique across all groups, because Add throws on a duplicate. For
                    // the same reason, a second InitializePreferences call throws.
                    _FlatParameterlist.Add((item.Item as Parameter).ID, item.Item as Parameter);
                }
                else if (item.Item is ParameterGroup)
                {
                    // Groups are flattened recursively. Items that are neither a Parameter nor a
                    // ParameterGroup are skipped.
                    this.readParametersToList((item.Item as ParameterGroup).Items);
                }
            }
        }

        public ParaModifier ParameterModifier
        {
            get { return _ParameterModifer; }
        }   

        #region Options

        public NGOptions GetOptionsSettings()
        {
            return new NGOptions();
        }

        public bool SaveOptionsSettings(NGOptions OptionsSettings)
        {
            return true;
        }

        #endregion Options

        #region Settings

        /// <summary>
        /// Gets a setting from AppConfigInternal.xml if it exists there, and if not gets from AppConfig.xml
        /// </summary>
        /// <param name="XPath">XPath of the setting to be retrieved</param>
        /// <returns>the string value of the node retrived</returns>
        public string GetSettingNode(string XPath)
        {
            string setting = "";

            try
            {
                //check if the setting exists in the AppResource file
                if (this._SettingsInternal.SelectSingleNode(XPath) != null)
                {
                    // Returns only the first child's value, normally the element's text. An
                    // element with no children throws here and yields an empty string.
                    setting = this._SettingsInternal.SelectSingleNode(XPath).FirstChild.Value;
                }
                //if the setting didn't exist in the AppResource file try to pull it from the AppConfig file.
                else if(this._Settings.SelectSingleNode(XPath) != null)
                {
                    setting = this._Settings.SelectSingleNode(XPath).FirstChild.Value;
                }
            }
            catch
            {
                return ""; //on exception return a blank settings string
            }

            //Document Path macro substitution
            if (setting.Contains(@"%DOCUMENTPATH%"))
            {
                // Major version 5 is Windows XP and Server 2003, whose shared documents folder
                // lives under ALLUSERSPROFILE. Later versions use PUBLIC, for example
                // C:\Users\Public becomes C:\Users\Public\Documents.
                setting = setting.Replace(@"%DOCUMENTPATH%", (Environment.OSVersion.Version.Major == 5 ? Environment.GetEnvironmentVariable("ALLUSERSPROFILE") + @"\Documents" : Environment.GetEnvironmentVariable("PUBLIC") + @"\Documents"));
            }

            return setting;
        }

        /// <summary>
        /// Gets a setting from AppConfigInternal.xml if it exists there, and if not gets from AppConfig.xml
        /// </summary>
        /// <param name="XPath">XPath of the setting to be retrieved</param>
        /// <returns>the XML value of the node retrived</returns>
        public string GetSettingXML(string XPath)
        {
            string setting = "";

            try
            {
                //check if the setting exists in the AppResource file
                if (this._SettingsInternal.SelectSingleNode(XPath) != null)
                {
                    // OuterXml includes the element's own tags. The later replacement runs on this
                    // text, so it also reaches attribute values.
                    setting = this._SettingsInternal.SelectSingleNode(XPath).OuterXml;
                }
                //if the setting didn't exist in the AppResource file try to pull it from the AppConfig file.
                else if (this._Settings.SelectSingleNode(XPath) != null)
                {
                    setting = this._Settings.SelectSingleNode(XPath).OuterXml;
                }
            }
            catch
            {
                return ""; //on exception return a blank settings string
            }

            //Document Path macro substitution
            if (setting.Contains(@"%DOCUMENTPATH%"))
            {
                setting = setting.Replace(@"%DOCUMENTPATH%", (Environment.OSVersion.Version.Major == 5 ? Environment.GetEnvironmentVariable("ALLUSERSPROFILE") + @"\Documents" : Environment.GetEnvironmentVariable("PUBLIC") + @"\Documents"));
            }

            return setting;
        }

        /// <summary>
        /// Gets a setting from AppConfigInternal.xml if it exists there, and if not gets from AppConfig.xml
        /// </summary>
        /// <param name="XPath">XPath of the setting to be retrieved</param>
        /// <returns>the XML value of the node retrived</returns>
        public XmlNodeList GetSettingXMLNodeList(string XPath)
        {
            XmlNodeList nodes = null;

            try
            {
                //check if the setting exists in the AppResource file
                if (this._SettingsInternal.SelectSingleNode(XPath) != null)
                {
                    nodes = this._SettingsInternal.SelectNodes(XPath);
                }
                //if the setting didn't exist in the AppResource file try to pull it from the AppConfig file.
                else if (this._Settings.SelectSingleNode(XPath) != null)
                {
                    nodes = this._Settings.SelectNodes(XPath);
                }
            }
            catch
            {
                // Null is returned both on an exception and when neither document matches.
                return null; //on exception return a blank settings string
            }

            if (nodes != null)
            {
                foreach (XmlNode node in nodes)
                {
                    //Document Path macro substitution
                    if (node.InnerText.Contains(@"%DOCUMENTPATH%"))
                    {
                        // Writing InnerText changes the loaded document itself, replacing any
                        // child markup with one text node. For nodes from the user document, a
                        // later Save writes the expanded path to disk.
                        node.InnerText = node.InnerText.Replace(@"%DOCUMENTPATH%", (Environment.OSVersion.Version.Major == 5 ? Environment.GetEnvironmentVariable("ALLUSERSPROFILE") + @"\Documents" : Environment.GetEnvironmentVariable("PUBLIC") + @"\Documents"));
                    }
                }
            }           

            return nodes;
        }

        public string GetSettingAttribute(string XPath, string Attribute)
        {
            string setting;

            try
            {
                //check if the setting exists in the AppResource file
                if (this._SettingsInternal.SelectSingleNode(XPath) != null)
                {
                    setting = this._SettingsInternal.SelectSingleNode(XPath).Attributes.GetNamedItem(Attribute).Value;
                }
                //if the setting didn't exist in the AppResource file try to pull it from the AppConfig file.
                else
                {
                    //NOTE: there is nothing being done to check if the setting even exists in theis case; if
                    //it doesn't exist this fires an exception which is being caught below.
                    setting = this._Settings.SelectSingleNode(XPath).Attributes.GetNamedItem(Attribute).Value;
                    if (setting == null)
                    {
                        setting = "";
                    }
                }
            }
            catch
            {
                return ""; //on exception return a blank settings string
            }

            return setting;
        }

        /// <summary>
        /// Sets an attribute value from AppConfigInternal.xml.
        /// NOTE: Does not warn of exceptions, use carefully.
        /// </summary>
        /// <param name="XPath">XPath of the setting to be retrieved</param>
        /// <returns>True if the setting is set</returns>
        public bool SetSettingAttribute(string XPath, string TargetAttribute, string TargetValue)
        {
            if (XPath == null || TargetAttribute == null || TargetValue == null)
                return false;
            try
            {
                // Writes only to the user document, and only to an attribute that already exists,
                // since none is created. Nothing reaches disk until Save.
                this._Settings.SelectSingleNode(XPath).Attributes.GetNamedItem(TargetAttribute).Value = TargetValue;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Sets a setting from AppConfigInternal.xml if it exists there, and if not gets from AppConfig.xml
        /// </summary>
        /// <param name="XPath">XPath of the setting to be retrieved</param>
        /// <returns>True if the setting is set</returns>
        public bool SetSettingNode(string XPath, string TargetValue)
        {
            if (XPath == null || TargetValue == null)
                return false;
            try
            {
                // The node must already have a first child, normally its text. An empty element
                // throws, and the method then returns false.
                this._Settings.SelectSingleNode(XPath).FirstChild.Value = TargetValue;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Saves the current XML document data to AppConfig.xml
        /// </summary>       
        public bool Save()
        {
            try
            {
                // Only the user document is written. The internal settings always come from the
                // embedded resource and are never written back.
                XmlTextWriter xmlwritter = new XmlTextWriter(Paths.App + @"\AppConfig.xml", System.Text.Encoding.UTF8);

                //Give a little bit formatting to the file if possible
                xmlwritter.Formatting = System.Xml.Formatting.Indented;

                this._AppConfig.WriteTo(xmlwritter);
                xmlwritter.Flush();
                xmlwritter.Close();

                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion Settings

        #region Files Browsing

        /// <summary>
        /// Updates the AppConfig.xml recent file list with the provided FileItem
        /// </summary>
        /// <param name="newFileItem">FileItem to be added to the file list</param>
        internal void UpdateRecentFileList(FileItem newFileItem)
        {
            Dictionary<int, FileItem> recentFileList = this.GetRecentFileList(); // gets the list from the file

            // A path that no longer exists is ignored and the file is not saved.
            if (!File.Exists(newFileItem.FilenameWithPath))
                return;

            //don't save the files which were opened from the temp path
            string directory = new FileInfo(newFileItem.FilenameWithPath).Directory.ToString().ToUpper();
            // Files opened from temp folders are not recorded. GetTempPath ends with a separator,
            // so the Contains test catches folders below the user temp path.
            if (directory == Paths.SystemTemp.ToUpper() || directory == Paths.Temp.ToUpper() || directory.Contains(Path.GetTempPath().ToUpper()))
                return;

            //Checks if we already have 10 files on the list, if so delete the last one of it
            //and add the new to the list
            int itKey = -1;
            bool existInList = false;

            foreach (int key in recentFileList.Keys)
            {
                itKey = key;
                // The match ignores case here, unlike DeleteFromRecentFileList, which compares
                // exactly.
                if (recentFileList[key].FilenameWithPath.ToUpper() == newFileItem.FilenameWithPath.ToUpper())
                {
                    existInList = true;
                    break;
                }
            }

            if (recentFileList.Count >= 10 || existInList)
            {
                recentFileList.Remove(itKey);
            }

            // The list is rebuilt with the new item first and the rest after it in their old
            // order, so the file is kept newest first.
            this._Settings["session"]["recent-file-list"].RemoveAll();

            XmlElement rootNode = this._AppConfig.CreateElement("file");
            XmlElement nameNode = this._AppConfig.CreateElement("name");
            XmlText nameValue = this._AppConfig.CreateTextNode(newFileItem.Name);
            nameNode.AppendChild(nameValue);
            XmlElement versionNode = this._AppConfig.CreateElement("version");
            XmlText versionValue = this._AppConfig.CreateTextNode(newFileItem.Version);
            versionNode.AppendChild(versionValue);
            XmlElement filenameNode = this._AppConfig.CreateElement("filename");
            XmlText filenameValue = this._AppConfig.CreateTextNode(newFileItem.FilenameWithPath);
            filenameNode.AppendChild(filenameValue);
            XmlElement typeNode = this._AppConfig.CreateElement("type");
            XmlText typeValue = this._AppConfig.CreateTextNode(newFileItem.FileTypeCode.ToString());
            typeNode.AppendChild(typeValue);
            XmlElement modelNode = this._AppConfig.CreateElement("model");
            XmlText modelValue = this._AppConfig.CreateTextNode(newFileItem.Model);
            modelNode.AppendChild(modelValue);
            XmlElement dateNode = this._AppConfig.CreateElement("date");
            // Dates are stored as Windows FILETIME values, which GetRecentFileList reads back with
            // FromFileTime.
            XmlText dateValue = this._AppConfig.CreateTextNode(newFileItem.ModifiedDate.ToFileTime().ToString());
            dateNode.AppendChild(dateValue);

            rootNode.AppendChild(nameNode);
            rootNode.AppendChild(versionNode);
            rootNode.AppendChild(filenameNode);
            rootNode.AppendChild(typeNode);
            rootNode.AppendChild(modelNode);
            rootNode.AppendChild(dateNode);

            this._Settings["session"]["recent-file-list"].AppendChild(rootNode);

            foreach (FileItem item in recentFileList.Values)
            {
                rootNode = this._AppConfig.CreateElement("file");
                nameNode = this._AppConfig.CreateElement("name");
                nameValue = this._AppConfig.CreateTextNode(item.Name);
                nameNode.AppendChild(nameValue);
                versionNode = this._AppConfig.CreateElement("version");
                versionValue = this._AppConfig.CreateTextNode(item.Version);
                versionNode.AppendChild(versionValue);
                filenameNode = this._AppConfig.CreateElement("filename");
                filenameValue = this._AppConfig.CreateTextNode(item.FilenameWithPath);
                filenameNode.AppendChild(filenameValue);
                typeNode = this._AppConfig.CreateElement("type");
                typeValue = this._AppConfig.CreateTextNode(item.FileTypeCode.ToString());
                typeNode.AppendChild(typeValue);
                modelNode = this._AppConfig.CreateElement("model");
                modelValue = this._AppConfig.CreateTextNode(item.Model);
                modelNode.AppendChild(modelValue);
                dateNode = this._AppConfig.CreateElement("date");
                dateValue = this._AppConfig.CreateTextNode(item.ModifiedDate.ToFileTime().ToString());
                dateNode.AppendChild(dateValue);

                rootNode.AppendChild(nameNode);
                rootNode.AppendChild(versionNode);
                rootNode.AppendChild(filenameNode);
                rootNode.AppendChild(typeNode);
                rootNode.AppendChild(modelNode);
                rootNode.AppendChild(dateNode);

                this._Settings["session"]["recent-file-list"].AppendChild(rootNode);
            }

            this.Save();
        }

        /// <summary>
        /// Deletes a certain file for the Recently Opened File List
        /// </summary>
        /// <param name="fileItem">FileItem to have the information read from for other parameters</param>
        internal void DeleteFromRecentFileList(FileItem fileItem)
        {
            bool fileToDelete = false;

            //Get the entire recentFileList   
            Dictionary<int, FileItem> recentFileList = this.GetRecentFileList();

            //Find the file to be deleted
            for (int i = 0; i < recentFileList.Count; i++)
            {
                // The comparison is exact and case-sensitive. Only the first match is removed, and
                // if nothing matches the XML is left untouched.
                if (recentFileList[i].FilenameWithPath == fileItem.FilenameWithPath)
                {
                    recentFileList.Remove(i);
                    fileToDelete = true;
                    break;
                }
            }

            if (!fileToDelete)
                return;

            //Overwrite the recent file list
            this._Settings["session"]["recent-file-list"].RemoveAll();

            foreach (FileItem item in recentFileList.Values)
            {
                XmlElement rootNode = this._AppConfig.CreateElement("file");
                XmlElement nameNode = this._AppConfig.CreateElement("name");
                XmlText nameValue = this._AppConfig.CreateTextNode(item.Name);
                nameNode.AppendChild(nameValue);
                XmlElement versionNode = this._AppConfig.CreateElement("version");
                XmlText versionValue = this._AppConfig.CreateTextNode(item.Version);
                versionNode.AppendChild(versionValue);
                XmlElement filenameNode = this._AppConfig.CreateElement("filename");
                XmlText filenameValue = this._AppConfig.CreateTextNode(item.FilenameWithPath);
                filenameNode.AppendChild(filenameValue);
                XmlElement typeNode = this._AppConfig.CreateElement("type");
                XmlText typeValue = this._AppConfig.CreateTextNode(item.FileTypeCode.ToString());
                typeNode.AppendChild(typeValue);
                XmlElement modelNode = this._AppConfig.CreateElement("model");
                XmlText modelValue = this._AppConfig.CreateTextNode(item.Model);
                modelNode.AppendChild(modelValue);
                XmlElement dateNode = this._AppConfig.CreateElement("date");
                XmlText dateValue = this._AppConfig.CreateTextNode(item.ModifiedDate.ToFileTime().ToString());
                dateNode.AppendChild(dateValue);

                rootNode.AppendChild(nameNode);
                rootNode.AppendChild(versionNode);
                rootNode.AppendChild(filenameNode);
                rootNode.AppendChild(typeNode);
                rootNode.AppendChild(modelNode);
                rootNode.AppendChild(dateNode);

                this._Settings["session"]["recent-file-list"].AppendChild(rootNode);
            }

            this.Save();
        }

        /// <summary>
        /// Gets the recent file list from the AppConfig.xml configuration file.
        /// Returns a list of fileItems extracted from the file.
        /// </summary>       
        internal Dictionary<int, FileItem> GetRecentFileList()
        {
            Dictionary<int, FileItem> fileList = new Dictionary<int, FileItem>();

            int counter = 0;
            XmlElement fileElements = this._Settings["session"]["recent-file-list"];

            // If any entry contains a plugin element, the type element of every entry is skipped.
            if (fileElements.InnerXml.Contains("<plugin>"))
            {
                foreach (XmlElement xmlFile in fileElements)
                {
                    long longDate = 0; //try and cast it to a long, if it fails keep stuff going
                    // On a parse failure longDate is 0, which FromFileTime turns into the FILETIME
                    // epoch instead of failing.
                    long.TryParse(xmlFile["date"].InnerText, out longDate); //don't fail if it can't be converted

                    // Keys are numbered 0, 1, 2 and so on in file order. DeleteFromRecentFileList
                    // relies on this when it walks keys 0 to Count-1.
                    fileList.Add(counter, new FileItem(GlobalEnumerations.FileTypes.Config,//If any file appears here, it is of type config
                                                       xmlFile["name"].InnerText,
                                                       xmlFile["version"].InnerText,
                                                       xmlFile["filename"].InnerText,
                                                       xmlFile["model"].InnerText,
                                                       DateTime.FromFileTime(longDate))); //try to handle errors
                    counter++;
                }
            }
            else
            {
                foreach (XmlElement xmlFile in fileElements)
                {
                    // The type is parsed ignoring case. An unknown name throws ArgumentException,
                    // which is not caught here.
                    GlobalEnumerations.FileTypes type = (GlobalEnumerations.FileTypes)Enum.Parse(typeof(GlobalEnumerations.FileTypes), xmlFile["type"].InnerText, true);
                    
                    long longDate = 0; //try and cast it to a long, if it fails keep stuff going
                    long.TryParse(xmlFile["date"].InnerText, out longDate); //don't fail if it can't be converted

                    fileList.Add(counter, new FileItem(type,
                                                       xmlFile["name"].InnerText,
                                                       xmlFile["version"].InnerText,
                                                       xmlFile["filename"].InnerText,
                                                       xmlFile["model"].InnerText,
                                                       DateTime.FromFileTime(longDate))); //try to handle errors
                    counter++;
                }
            }

            return fileList;
        }

        #endregion Files Browsing
    }

    #endregion ApplicationResource Class
    #endregion Classes
}
