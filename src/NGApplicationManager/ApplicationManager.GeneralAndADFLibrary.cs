/*
 * Collects general helpers of the application manager. They read and clear one-shot first-run
 * flags in the settings store, save and validate files with the outcome given as IOReturnCodes,
 * and read the XML header of scanner configuration files. They also query the registry and the COM
 * ports, and track which scanners the data, statistics and DSL views hold. Other helpers stop and
 * start the driver Windows service with bounded retries, run a background loop that adjusts the
 * process working-set limits, and wrap the ADFRuleMachine singleton to load, sort, save, export
 * and import ADF rule libraries. Many methods swallow exceptions and report failure only through
 * their return code, so callers must check the returned enum.
 */
using System;
using System.ServiceProcess;
using System.Collections.Generic;
using System.Windows;
using System.Xml;
using System.IO;
using System.Windows.Interop;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;
using NGApplicationManager.Properties;
using NGMDFCodec;

using NGDLParsingCodec;
using NGADFMachine;
using NGSolutionGlobals;
using NGScannerCommunication;
using NGValidator;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Linq;
using NGWebServiceManager;
using MessageBox = System.Windows.Forms.MessageBox;
using System.Timers;
using NGStatistics;
using System.Globalization;
using Microsoft.Win32;

namespace NGApplicationManager
{
    /// <summary>
    /// Application Manager
    /// </summary>
	public partial class ApplicationManager : ISFDApplicationManagerHelper, IScannerDataProvider
    {
        /// <summary>
        /// Returns true only once. The first call that finds app-first-run equal to "true" sets it
        /// to "false" and saves at once, so every later call, in this process or a new one, gets
        /// false. It works through the shared ApplicationResource manager on a different node than
        /// IsFirstRun below.
        /// </summary>
        public static bool IsAppFirstRun()
        {
            bool isFirstRun = false;
            if (ApplicationResource.GetManager().GetSettingNode("/appconfig/application/app-first-run") == "true")
            {
                // The flag is written and saved before returning, so the run counts as the first
                // even if startup fails later.
                ApplicationResource.GetManager().SetSettingNode("/appconfig/application/app-first-run", "false");
                ApplicationResource.GetManager().Save();
                isFirstRun = true;
                Trace.Write("This is first run of application");
            }
            else
            {
                Trace.Write("This is not first run of application");
            }

            return isFirstRun;
        }

        /// <summary>
        /// Same one-shot pattern on the firstrun node through Resources. Any value other than the
        /// exact, case-sensitive string "true" returns false and writes nothing.
        /// </summary>
        public bool IsFirstRun()
        {
            if (Resources.GetSettingNode("/appconfig/application/firstrun") == "true")
            {
                Resources.SetSettingNode("/appconfig/application/firstrun", "false");
                Resources.Save();
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Takes window placement values but stores nothing; calling it has no effect.
        /// </summary>
        public void SaveWindowInfo(double top, double left, double height, double width, short state)
        {
            // stub
        }

        /// <summary>
        /// Writes Data to Path, replacing any existing file, and turns the exception into an
        /// IOReturnCodes value instead of throwing.
        /// </summary>
        public GlobalEnumerations.IOReturnCodes SaveAsTextFile(string Path, string Data)
        {
            try
            {
                File.WriteAllText(Path, Data);
            }
            catch (Exception e)
            {
                // DirectoryNotFoundException and PathTooLongException derive from IOException, so
                // this chain must test them before the IOException branch or they would fall into
                // the message matching.
                if (e is UnauthorizedAccessException)
                    return GlobalEnumerations.IOReturnCodes.AccessDenied;
                else if(e is DirectoryNotFoundException || e is NotSupportedException || e is System.IO.PathTooLongException)
                    return GlobalEnumerations.IOReturnCodes.Error;
                else if (e is IOException)
                {
                    // The system message is lower-cased and searched for localized resource text,
                    // so a match needs resource strings that are lower case and in the language of
                    // the system's IO messages; otherwise the error falls through to Error.
                    if(e.Message.ToLower().Contains(NGApplicationManager.Properties.NGApplicationManagerRes.UsedByAnotherProcess_Message))
                        return GlobalEnumerations.IOReturnCodes.ProcessUsing;
                    else if (e.Message.ToLower().Contains(NGApplicationManager.Properties.NGApplicationManagerRes.NotEnoughSpace))
                    {
                        // On a full disk the partly written file is removed on a best-effort
                        // basis; a failing delete is ignored and DiskFull is still returned.
                        if (File.Exists(Path))
                        {
                            try 
                            {
                                File.Delete(Path);
                            }
                            catch (Exception) { }
                        }
                        return GlobalEnumerations.IOReturnCodes.DiskFull;
                    }
                }

                // Any other IOException and any exception type not tested above ends here as
                // Error.
                return GlobalEnumerations.IOReturnCodes.Error;
            }

            return GlobalEnumerations.IOReturnCodes.Success;
        }

        /// <summary>
        /// Returns Error for a missing file. The script, plug-in configuration and lockdown types
        /// pass without content checks, as do Scan2 configurations ending in .STGSTC in any case.
        /// Everything else goes to Validator.CheckValidity, and a failed check maps to InvalidData.
        /// </summary>
        public GlobalEnumerations.IOReturnCodes IsValidFile(string Filename, GlobalEnumerations.FileTypes FileType)
        {
            if (!File.Exists(Filename))
                return GlobalEnumerations.IOReturnCodes.Error;

            // Example: a Scan2Configuration named cfg.stgstc returns Success here unread, while
            // the same type with any other extension is sent on to the Validator.
            if ((FileType == GlobalEnumerations.FileTypes.NG1000Script 
                || FileType == GlobalEnumerations.FileTypes.Scan2FlexiScript 
                || (FileType == GlobalEnumerations.FileTypes.Scan2Configuration && Filename.ToUpper().EndsWith(".STGSTC")) 
                || FileType == GlobalEnumerations.FileTypes.Scan2PlugInConfiguration 
                || FileType == GlobalEnumerations.FileTypes.OperatorLockdown)) 
                return GlobalEnumerations.IOReturnCodes.Success;

            if (!Validator.CheckValidity(Filename))
                return GlobalEnumerations.IOReturnCodes.InvalidData;

            return GlobalEnumerations.IOReturnCodes.Success;
        }

        /// <summary>
        /// Overload that discards the version read from the file.
        /// </summary>
        public GlobalEnumerations.IOReturnCodes CheckConfigurationCompatibility(string filePath)
        {
            Version version;
            return CheckConfigurationCompatibility(filePath, out version);
        }

        /// <summary>
        /// Reads the version attribute of the root element and checks it against
        /// GetCompatibleConfigVersions. A missing or blank attribute counts as compatible and
        /// leaves 1.0.0 in compatibleVersion. Unloadable XML, or text that Version cannot parse,
        /// ends in the catch as VersionMismatch.
        /// </summary>
        public GlobalEnumerations.IOReturnCodes CheckConfigurationCompatibility(string filePath, out Version compatibleVersion)
        {
            // This default is what the caller receives when the file has no version or cannot be
            // read.
            compatibleVersion = new Version("1.0.0");
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);
                string configFileVersionText = doc.DocumentElement.GetAttribute("version").Trim();

                if (string.IsNullOrEmpty(configFileVersionText))
                    return GlobalEnumerations.IOReturnCodes.Success;
                Version configVersion = new Version(configFileVersionText);
                // Set before the membership test, so on VersionMismatch the caller still learns
                // the declared version; e.g. version="2.1" outside the list returns
                // VersionMismatch with 2.1 in compatibleVersion.
                compatibleVersion = configVersion;

                return GetCompatibleConfigVersions.Contains(configVersion) ? GlobalEnumerations.IOReturnCodes.Success : GlobalEnumerations.IOReturnCodes.VersionMismatch;
            }
            catch (Exception /*e*/)
            { }
            // Reached only after an exception.
            return GlobalEnumerations.IOReturnCodes.VersionMismatch;
        }

        /// <summary>
        /// Get Scan.exe2 file information.
        /// </summary>
        /// <param name="file">file path</param>
        /// <returns>information object</returns>
        private ScannerFileItem Get123Scan2FileInfo(string file, GlobalEnumerations.FileTypes fileType)
        {
            // Builds a ScannerFileItem from the XML header of a Scan2 file. It returns null for a
            // missing file, a file type other than the two handled, an extension that does not fit
            // the type, unreadable or incomplete XML, or a configuration with no available
            // plug-in.
            if (!File.Exists(file))
                return null;
            XmlDocument doc;
            string firmwareVersion;
            string modelName;
            string serial;
            string configName = string.Empty;

            string dateOfManu = string.Empty;
            string engineVersion = string.Empty;
            ScannerPlugInVersion scannerPlugInVersion = null;

            switch (fileType)
            {
                case GlobalEnumerations.FileTypes.Scan2Configuration:
                    // The extension test is Contains on the lower-cased path, not EndsWith, so
                    // .stgstc or .scnstc anywhere in the path qualifies.
                    if (file.ToLower().Contains(".stgstc") || file.ToLower().Contains(".scnstc"))
                    {
                        try
                        {
                            doc = new XmlDocument();
                            doc.Load(file);
                            // firmware, model and serial-number are required. If one is absent,
                            // SelectSingleNode returns null, the InnerText access throws, and the
                            // catch returns null. date-of-manu and config-name are optional and
                            // stay empty when missing.
                            firmwareVersion = doc.SelectSingleNode("//firmware").InnerText;
                            modelName = doc.SelectSingleNode("//model").InnerText;
                            serial = doc.SelectSingleNode("//serial-number").InnerText;
                            if (doc.SelectSingleNode("//date-of-manu") != null)
                                dateOfManu = doc.SelectSingleNode("//date-of-manu").InnerText.Trim();
                            if (doc.SelectSingleNode("//config-name") != null)
                                configName = doc.SelectSingleNode("//config-name").InnerText.Trim();
                            // Names are cut to 16 characters and trimmed again, e.g. "Warehouse
                            // Default Setup" becomes "Warehouse Defaul".
                            if (configName.Length > 16)
                                configName = configName.Substring(0, 16).Trim();

                            scannerPlugInVersion = GetScannerPluginVersion(modelName, firmwareVersion);
                            // The display name comes from the exact-match lookup before any
                            // fallback, so the item shows the firmware name from this lookup even
                            // when the latest plug-in is substituted below.
                            engineVersion = scannerPlugInVersion.FirmwareDisplayName;

                            // With no plug-in for this exact firmware, the latest one for the
                            // model is tried. If that is unavailable too, the configuration file
                            // is rejected with null.
                            if (!scannerPlugInVersion.IsAvailable)
                            {
                                scannerPlugInVersion = GetLatestScannerPluginVersion(modelName, firmwareVersion);
                                if (!scannerPlugInVersion.IsAvailable)
                                    return null;
                            }

                            if (scannerPlugInVersion != null)
                            {
                                ScannerFileItem returnFileItem = new ScannerFileItem(file, fileType, scannerPlugInVersion, modelName, serial);
                                returnFileItem.Firmware = firmwareVersion;
                                returnFileItem.FirmwareDisplayName = engineVersion;
                                returnFileItem.ConfigName = configName;
                                returnFileItem.DateOfManu = dateOfManu;

                                // time-stamp is optional and must match dd/MM/yyyy HH:mm:ss
                                // exactly, with two-digit fields and a four-digit year. Any other
                                // text leaves TimeStamp unset rather than failing the item.
                                if (doc.SelectSingleNode("//time-stamp") != null)
                                {
                                    DateTime timeStamp;

                                    if (DateTime.TryParseExact(doc.SelectSingleNode("//time-stamp").InnerText, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out timeStamp))
                                        returnFileItem.TimeStamp = timeStamp;
                                }

                                return returnFileItem;
                            }
                        }
                        catch (Exception)
                        {
                            return null;
                        }
                    }
                    break;
                case GlobalEnumerations.FileTypes.Scan2PlugInConfiguration:
                    // Plug-in configurations need firmware, model, serial-number and config-name.
                    // A missing node throws and the catch returns null; the config name gets the
                    // same 16-character cut as above.
                    if (file.ToLower().Contains(".stgcfg"))
                    {
                        try
                        {
                            XmlDocument myxmlDocument = new XmlDocument();
                            myxmlDocument.Load(file);
                            string firmware = myxmlDocument.SelectSingleNode("//firmware").InnerText.Trim();
                            string model = myxmlDocument.SelectSingleNode("//model").InnerText.Trim();
                            string serialNumber = myxmlDocument.SelectSingleNode("//serial-number").InnerText.Trim();
                            string plugInConfigName = myxmlDocument.SelectSingleNode("//config-name").InnerText.Trim();
                            if (plugInConfigName.Length > 16)
                                plugInConfigName = plugInConfigName.Substring(0, 16).Trim();

                            ScannerPlugInVersion plugInVersion = GetScannerPluginVersion(model, firmware);
                            if (!plugInVersion.IsAvailable)
                            {
                                plugInVersion = GetLatestScannerPluginVersion(model, firmware);
                                // Unlike configuration files, a plug-in configuration with no
                                // available plug-in is still returned. The version object is named
                                // Unknown and gets the file's firmware if its own is null or
                                // empty, so the item can be listed.
                                if (!plugInVersion.IsAvailable)
                                {
                                    if (plugInVersion.Firmware == null || plugInVersion.Firmware == "")
                                    {
                                        plugInVersion.Firmware = firmware;
                                    }
                                    plugInVersion.Name = "Unknown";
                                    return new ScannerFileItem(file, fileType, plugInVersion, model, serialNumber)
                                    {
                                        Firmware = firmware,
                                        ConfigName = plugInConfigName
                                    };
                                }
                            }

                            if (plugInVersion != null)
                            {
                                return new ScannerFileItem(file, fileType, plugInVersion, model, serialNumber)
                                {
                                    Firmware = firmware,
                                    ConfigName = plugInConfigName
                                };
                            }
                        }
                        catch (Exception)
                        {
                            return null;
                        }
                    }
                    break;
                default:
                    break;
            }
            // Reached for other file types, for paths whose extension does not fit the type, and
            // for any case that built no item.
            return null;
        }

        /// <summary>
        /// Determines if too many scanner entries have been made in the registry since last time.
        /// </summary>
        /// <returns>true if so</returns>
        public bool IsTooManyScannerEntriesInRegistry()
        {
            // Counts the instance subkeys of every device key under
            // HKLM\SYSTEM\CurrentControlSet\Enum\USB whose name starts with VID_05E0 in any case,
            // then compares the total with TriggerForScannerEntriesInRegistryCount.
            int numberOfMatchingSubKeys = 0;

            Regex vid = new Regex("^VID_05E0", RegexOptions.IgnoreCase);

            RegistryKey mainUSBKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Enum\\USB");

            // Example: two matching device keys with 3 and 4 instance subkeys give 7. Nothing here
            // catches exceptions, so a registry error reaches the caller.
            foreach (string s in mainUSBKey.GetSubKeyNames())
            {
                if (vid.Match(s).Success)
                {
                    RegistryKey k = mainUSBKey.OpenSubKey(s);
                    numberOfMatchingSubKeys += k.GetSubKeyNames().Length;
                    k.Close();
                }
            }
            mainUSBKey.Close();

            // The comparison is strictly greater: a count equal to the trigger returns false.
            if (numberOfMatchingSubKeys > TriggerForScannerEntriesInRegistryCount)
                return true;

            return false;
        }

        /// <summary>
        /// Get Number of times to retry firmware update
        /// </summary>
        /// <returns></returns>
        public int GetMaximumFirmwareUpdateRetryAttempts()
        {
            return firmwareUpdateRetryCount;
        }

        /// <summary>
        /// Set Localized values
        /// </summary>
        public void SetLocaleDictionary()
        {
            // A dictionary is always installed. For the zho locale it is filled from the language
            // pack in the application's Languages folder; for any other locale it is empty, which
            // replaces whatever entries were installed before.
            Dictionary<int, string> dictionary = new Dictionary<int, string>();

            if (Resources.GetSettingNode("/appconfig/application/locale") == "zho")
            {
                XmlDocument doc = new XmlDocument();
                string myLanguageFile = File.ReadAllText(Paths.App + "\\Languages\\zho\\zho.lngpck");
                doc.LoadXml(myLanguageFile);
                // Each child of language-pack/dictionary gives its first attribute as an integer
                // key and its text as the value. A non-numeric attribute or a node without
                // attributes throws, and this method does not catch it.
                XmlNodeList nodes = doc.SelectNodes("child::language-pack/child::dictionary/child::*");
                int intKey = 0;
                
                foreach (XmlNode node in nodes)
                {
                    intKey = Convert.ToInt32(node.Attributes[0].InnerText);
                    
                    // On a repeated key the first entry wins and later ones are skipped, so Add
                    // never sees a duplicate.
                    if (!dictionary.ContainsKey(intKey))
                        dictionary.Add(intKey, node.InnerText);
                }
            }

            LocaleDictionary.SetLocaleDictionary(dictionary, "My Lang", "MY-LN", 1.2f);
        }

        #region Public Properties

        public RSMControl RSMControl
        {
            get { return rsmControl; }
        }

        public DSLManager DSL
        {
            get { return dsl; }
        }

        public FlexiScriptManager FlexiScriptManagerInstance
        {
            get { return fsm; }
        }

        public ScanToneManager ScanTone
        {
            get { return scantonemanager; }
        }
		
		public StatisticsManager StatManager
        {
            get { return statisticsManager; }
        }

        /// <summary>
        /// Turns off automatic host switching in the scanner driver. Failures are swallowed, so the
        /// caller gets no sign whether it took effect.
        /// </summary>
        public void StopHostAutoSwitching()
        {
            try
            {
                rsmControl.SetCoreScannerAutoSwitching(false);
            }
            catch (Exception /*e*/)
            { }
        }

        public Version RSMDriverVersion { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Shuts down in order: it ends the memory loop thread, disables auto switching, detaches
        /// the ScannersFound handler, reboots all scanners, then cleans up the RSM control.
        /// Detaching before the reboot means scanners that report again afterwards no longer reach
        /// rsmControl_ScannersFound. One try covers all steps, so an exception silently skips every
        /// step after it.
        /// </summary>
        public void CleanUp()
        {
            try
            {
                // memoryManager loops forever, so Abort is what ends it. The ThreadAbortException
                // is rethrown at the end of that loop's catch block, so the thread does stop.
                if (memoryManagerThread.IsAlive)
                    memoryManagerThread.Abort();
                StopHostAutoSwitching();

                RSMControl.ScannersFound -= rsmControl_ScannersFound;

                RebootAllScanners();
                rsmControl.Cleanup();
            }
            catch (Exception /*e*/)
            { }
        }

        public void RebootAllScanners()
        {
            rsmControl.RebootAllScanners();
        }

        /// <summary>
        /// Takes object so it fits a thread-start style call. The argument must be an RSMScanner,
        /// or the cast fails and the error is swallowed.
        /// </summary>
        private void rebootScanner(object scanner)
        {
            try
            {
                RSMScanner s = (RSMScanner)scanner;
                rsmControl.RebootDevice(s);
            }
            catch (Exception /*e*/)
            { }
        }

        #endregion

        #region Public Methods

        public SPCIControl SPCIControl
        {
            get { return spciControl; }
        }

        public List<string> GetCOMPortList()
        {
            // Names come from SerialPort.GetPortNames and are sorted as plain strings, so COM10
            // sorts before COM2.
            List<string> ports = new List<string>(System.IO.Ports.SerialPort.GetPortNames());
            ports.Sort();
            return ports;
        }

        /// <summary>
        /// Parsed lazily from the comma-separated setting on first use and cached, so later changes
        /// to the setting are not seen. Each entry is trimmed, e.g. "A, B" gives "A" and "B". An
        /// empty setting yields a list holding one empty string.
        /// </summary>
        private List<string> ExceptionScannersForBarcodePrint
        {
            get
            {
                if (_exScanerForBarcodePrint == null)
                {
                    _exScanerForBarcodePrint = new List<string>();
                    string exScannerNodes = Resources.GetSettingNode("/appconfig/settings/scanners/exception-scanners-for-barcode-print");
                    _exScanerForBarcodePrint = exScannerNodes.Split(',').Select<string, string>((s) => { return s.Trim(); }).ToList();
                }
                return _exScanerForBarcodePrint;
            }
        }

        /// <summary>
        /// Same lazy cache as ExceptionScannersForBarcodePrint, but a null or empty setting leaves
        /// the list empty, and a value without commas becomes one trimmed entry.
        /// </summary>
        public List<string> ExceptionScannersForDataView
        {
            get
            {
                if (_exScanerForDataView == null)
                {
                    _exScanerForDataView = new List<string>();
                    string exScannerNodes = Resources.GetSettingNode("/appconfig/settings/scanners/exception-scanners-for-dataview");
                    if (!string.IsNullOrEmpty(exScannerNodes))
                    {
                        if (exScannerNodes.Contains(","))
                        {
                            _exScanerForDataView = exScannerNodes.Split(',').Select<string, string>((s) => { return s.Trim(); }).ToList();
                        }
                        else
                        {
                            _exScanerForDataView.Add(exScannerNodes.Trim());
                        }
                    }
                }
                return _exScanerForDataView;
            }
        }

        /// <summary>
        /// Case-insensitive match of the family name against the cached list, using the current
        /// culture's rules.
        /// </summary>
        public bool IsScannerNotSupportForBarcodePrint(string family)
        {
            return ExceptionScannersForBarcodePrint.Contains(family, StringComparer.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Get SPCI Barcode
        /// </summary>
        /// <returns></returns>
        public string GetSPCIBarcode()
        {
            return Images.GetImage(GlobalEnumerations.NGImageType.XML, "SPCI");
        }

        /// <summary>
        /// Check scanner is in DSL Tab or not.
        /// </summary>
        /// <param name="ScannerID"></param>
        /// <returns></returns>
        public bool IsScannerBusy(int ScannerID)
        {
            // Returns false when no DSL manager is registered through SetDSLData, or when the
            // lookup throws IndexOutOfRangeException. Otherwise it returns what the manager's
            // IsBusy reports for this ID; other exceptions propagate.
            bool isBusy = false;
          
            try
            {
                if (dslDataBinder != null)
                {
                    if (dslDataBinder.IsBusy(ScannerID))
                    {
                        isBusy = true;
                    }
                    else
                    {
                        isBusy = false;
                    }
                }
            }
            catch (IndexOutOfRangeException ex)
            {
                return false;
            }
            return isBusy;
        }

        public GlobalEnumerations.IOReturnCodes IsCustomConfiguration(string configfile, out bool isCustom)
        {
            // Returns Success when the file passes IsValidFile as a Configuration, with isCustom
            // set only if the raw text contains the exact element shown below. A missing file, a
            // failed check or any read error returns InvalidData with isCustom false.
            isCustom = false;
            if (File.Exists(configfile))
            {
                try
                {
                    if (IsValidFile(configfile, GlobalEnumerations.FileTypes.Configuration) == GlobalEnumerations.IOReturnCodes.Success)
                    {
                        // Plain text match, so the same parameter written with other spacing or
                        // quoting is not found.
                        if (File.ReadAllText(configfile).Contains("<parameter id=\"100400\">1</parameter>"))
                            isCustom = true;

                        return GlobalEnumerations.IOReturnCodes.Success;
                    }
                    else
                        return GlobalEnumerations.IOReturnCodes.InvalidData;
                }
                catch (Exception)
                {
                }
            }

            return GlobalEnumerations.IOReturnCodes.InvalidData;
        }

        /// <summary>
        /// Sets the DSL Retry() to be closed when DSL Tab closed
        /// </summary>
        /// <param name="data"></param>
        public void SetDSLData(DSLManager data)
        {
            // Registers the manager that IsScannerBusy queries. ClearDSLData or setting
            // IsDSLTabOpen to false drops it again.
            dslDataBinder = data;
        }

        /// <summary>
        /// Data Binder must be release before close.
        /// </summary>
        public void ClearDSLData()
        {
            dslDataBinder = null;
        }

        public void SetDataViewSelectedScanner(ScannerEx scanner)
        {
            dataViewScanner = scanner;
        }

        public void ReleaseDataViewScanner()
        {
            dataViewScanner = null;
        }

        public void SetStatsViewSelectedScanner(ScannerEx scanner)
        {
            try
            {
                // Several scanners can be selected for statistics at once. Adding the same scanner
                // twice stores two entries, and each ReleaseStatsViewScanner call removes only one
                // of them.
                statsViewScanner.Add(scanner);
            }
            catch
            {
                Console.WriteLine("Failed to add stats scanner");
            }
        }

        public void ReleaseStatsViewScanner(RSMScanner scanner)
        {
            try
            {
                // Matches on serial number only, while IsSelectedInStatsView also compares the
                // model, and removes just the first match. A null scanner throws inside the try
                // and is only logged to the console.
                for (int i = 0; i < statsViewScanner.Count; i++)
                {
                    if (scanner.SerialNumber == statsViewScanner[i].SerialNumber)
                    {
                        statsViewScanner.RemoveAt(i);
                        return;
                    }
                }

            }
            catch
            {
                Console.WriteLine("Failed to release stats scanner");
            }
        }



        public bool IsSelectedInDataView(ScannerEx scanner)
        {
            // True only when both scanners are non-null and both model and serial number are
            // equal.
            if (scanner != null)
            {
                if (dataViewScanner != null)
                    if (dataViewScanner.Model == scanner.Model && dataViewScanner.SerialNumber == scanner.SerialNumber)
                        return true;
                return false;
            }
            return false;
        }

        public bool IsSelectedInStatsView(ScannerEx scanner)
        {
            // A null scanner, a null list or an empty list all give false before the loop;
            // otherwise any entry with the same model and serial number counts.
            if (scanner != null && statsViewScanner != null && statsViewScanner.Count > 0)
            {
                for (int i = 0; i < statsViewScanner.Count; i++)
                {
                    if (statsViewScanner[i].Model == scanner.Model && statsViewScanner[i].SerialNumber == scanner.SerialNumber)
                        return true;
                }
                return false;
            }
            return false;
        }

        public object MainWindowObject
        {
            get { return mainWindowObject; }
            set { mainWindowObject = value; }
        }

        public bool IsDSLTabOpen
        {
            get { return isDSLTabOpen; }
            set
            {
                // Closing the tab also drops the registered DSL manager, so IsScannerBusy returns
                // false from then on until SetDSLData is called again.
                if (!value)
                {
                    dslDataBinder = null;
                }
                isDSLTabOpen = value;
            }
        }

        public NGClipBoard ClipBoard
        {
            get { return ngClipBoard; }
        }
        #endregion

        #region NSS-Specific Functionality

        //Stop the Driver Service
        internal void StopDriverServices()
        {
            // Makes up to three attempts, each calling Stop and waiting up to 10 seconds for
            // Stopped, and returns as soon as the service reports Stopped. Exceptions from Stop,
            // or the timeout exception from WaitForStatus, are not caught here.
            using (ServiceController scanner = new ServiceController("CoreScanner"))
            {
                for (int i = 0; i < 3; i++)
                {
                    scanner.Stop();
                    scanner.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 10));

                    if (scanner.Status == ServiceControllerStatus.Stopped)
                        return;
                }
            }
        }

        //Start the Driver Service
        internal void StartDriverServices()
        {
            using (ServiceController scanner = new ServiceController("CoreScanner"))
            {
                for (int i = 0; i < 3; i++)
                {
                    // A running service is first stopped through StopDriverServices, with a
                    // 3-second pause, so the call ends with a fresh start rather than keeping the
                    // running instance.
                    if (scanner.Status == ServiceControllerStatus.Running)
                    {
                        StopDriverServices();
                        Thread.Sleep(3000);
                    }

                    // Start, then wait up to 10 seconds for Running, at most three times;
                    // exceptions from Start or from the wait reach the caller.
                    scanner.Start();
                    scanner.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 10));

                    if (scanner.Status == ServiceControllerStatus.Running)
                        return;
                }
            }
        }

        #endregion

        /***************************************************************
         * Threads
         ***************************************************************/

        /// <summary>
        /// Handles memory usage issue (if the current process goes beyond 100MB)
        /// </summary>
        private void memoryManager()
        {
            // Loops for the life of memoryManagerThread, checking every 10 seconds whether the
            // working set exceeds 100 * megaByte. When it does, it alternately lowers and raises
            // both working-set limits by one byte, so two over-limit passes return the limits to
            // where they started. Errors, such as a refused limit change, are swallowed and the
            // loop goes on.
            bool reduce = true;
            while (true)
            {
                try
                {
                    // get an instance of current running process
                    Process p = Process.GetCurrentProcess();
                    if (p.WorkingSet64 > (100 * megaByte))
                    {
                        if (reduce)
                        {
                            p.MaxWorkingSet -= 1;
                            p.MinWorkingSet -= 1;
                        }
                        else
                        {
                            p.MaxWorkingSet += 1;
                            p.MinWorkingSet += 1;
                        }

                        // The direction flips only on over-limit passes: the first pass above the
                        // threshold decrements, the next one increments, and passes below the
                        // threshold leave the direction as it is.
                        reduce = !reduce;
                    }
                    p.Dispose();
                }
                catch (Exception /*e*/)
                { }

                // sleep for 10 secs
                Thread.Sleep(10000);
            }
        }

        /// <summary>
        /// This methods compare two string that might be number as well
        /// </summary>
        /// <param name="x">First string to compare</param>
        /// <param name="y">Second string to compare</param>
        /// <returns>0 if both are equal, value less than 0 if x is less than y, 1 otherwise</returns>
        private static int compareStringAsInt(string x, string y)
        {
            // Orders null first, then non-numeric strings, then numbers by value, and two
            // non-numeric strings compare equal. Examples: ("9","10") gives -1 because 9 < 10,
            // ("abc","5") gives -1, ("5","abc") gives 1, and ("abc","xyz") gives 0.
            if (x == null)
            {
                if (y == null)
                    return 0;
                else
                    return -1;
            }
            if (y == null)
                return 1;

            int c = 0, d = 0;
            if (Int32.TryParse(x, out c))
            {
                if (Int32.TryParse(y, out d))
                    return c.CompareTo(d);
                else
                    return 1;
            }
            else if (Int32.TryParse(y, out d))
            {
                return -1;
            }
            return 0;
        }

        private void readParameterTreeToDictionary(List<ParameterItem> preferenceItemTree, Dictionary<string, Parameter> flatParameterDictionary)
        {
            // Flattens a parameter tree into flatParameterDictionary keyed by parameter ID,
            // descending into groups depth-first. The first parameter with a given ID wins and
            // later ones are skipped. Items that are neither Parameter nor ParameterGroup are
            // ignored.
            foreach (ParameterItem parameterItem in preferenceItemTree)
            {
                if (parameterItem.Item is Parameter)
                {
                    if (!flatParameterDictionary.ContainsKey((parameterItem.Item as Parameter).ID))
                    {
                        flatParameterDictionary.Add((parameterItem.Item as Parameter).ID, (parameterItem.Item as Parameter));
                    }
                }
                else if (parameterItem.Item is ParameterGroup)
                {
                    // read parameter groups recursively
                    this.readParameterTreeToDictionary((parameterItem.Item as ParameterGroup).Items, flatParameterDictionary);
                }
            }
        }

        public ADFRule GetNewRule()
        {
            // Creates a blank rule on fresh global data initialised with "1.1" and marks it as
            // belonging to the library.
            ADFGlobalData globalData = ADFRuleMachine.Instance.InitialiseADF("1.1");
            ADFRule nRule = new ADFRule(ref globalData, false)
            {
                IsSavedToLibrary = true
            };
            return nRule;
        }

        public GlobalEnumerations.IOReturnCodes GetADFLibrary(out Dictionary<int, ADFRule> ADFRuleLibrary)
        {
            // The out dictionary is created first, so it is never null, even on failure.
            ADFRuleLibrary = new Dictionary<int, ADFRule>();

            try
            {
                List<ADFRule> Temp = ADFRuleMachine.Instance.GetADFRuleLibrary();
                // Rules are sorted with ADFRule's own ordering, marked as saved, and keyed 0, 1, 2
                // and so on in sorted order. A library-loading failure maps to InvalidData and any
                // other exception to Error.
                Temp.Sort();
                int j = 0;
                foreach (ADFRule rule in Temp)
                {
                    rule.IsSavedToLibrary = true;
                    ADFRuleLibrary.Add(j, rule);
                    j++;
                }

                return GlobalEnumerations.IOReturnCodes.Success;
            }
            catch (ADFRuleLibraryLoadingFailedException /*e*/)
            {
                return GlobalEnumerations.IOReturnCodes.InvalidData;
            }
            catch (Exception /*e*/)
            { }

            return GlobalEnumerations.IOReturnCodes.Error;
        }

        public GlobalEnumerations.IOReturnCodes GetADFLibrary(out Dictionary<int, ADFRule> ADFRuleLibrary, string FilePath)
        {
            ADFRuleLibrary = new Dictionary<int, ADFRule>();

            try
            {
                // Same as the overload above, but the library is read from FilePath.
                List<ADFRule> Temp = ADFRuleMachine.Instance.GetADFRuleLibrary(FilePath);
                Temp.Sort();
                int j = 0;
                foreach (ADFRule rule in Temp)
                {
                    rule.IsSavedToLibrary = true;
                    ADFRuleLibrary.Add(j, rule);
                    j++;
                }

                return GlobalEnumerations.IOReturnCodes.Success;
            }
            catch (ADFRuleLibraryLoadingFailedException /*e*/)
            {
                return GlobalEnumerations.IOReturnCodes.InvalidData;
            }
            catch (Exception /*e*/)
            { }

            return GlobalEnumerations.IOReturnCodes.Error;
        }

        public GlobalEnumerations.IOReturnCodes SaveADFLibrary(ObservableCollection<ADFRule> ADFRuleLibrary)
        {
            List<ADFRule> reqRuleLibrary = new List<ADFRule>();
            foreach (ADFRule rule in ADFRuleLibrary)
            {
                reqRuleLibrary.Add(rule);
            }
            // The copy is sorted before saving, so the stored order does not depend on the order
            // of the collection. A false result from the save or any exception becomes
            // ReadingFailed.
            reqRuleLibrary.Sort();

            try
            {
                if (ADFRuleMachine.Instance.SaveRuleToLibrary(reqRuleLibrary))
                    return GlobalEnumerations.IOReturnCodes.Success;
            }
            catch (Exception /*e*/)
            { }
            return GlobalEnumerations.IOReturnCodes.ReadingFailed;
        }

        public GlobalEnumerations.IOReturnCodes ExportADFLibrary(ObservableCollection<ADFRule> ADFRuleLibrary, string FilePath)
        {
            List<ADFRule> reqRuleLibrary = new List<ADFRule>();
            foreach (ADFRule rule in ADFRuleLibrary)
            {
                reqRuleLibrary.Add(rule);
            }
            try
            {
                // GetFileStatus checks the target first, and any code other than Success is passed
                // straight to the caller. Unlike SaveADFLibrary, rules are exported in collection
                // order, unsorted.
                GlobalEnumerations.IOReturnCodes status = GetFileStatus(FilePath, true);
                if (status != GlobalEnumerations.IOReturnCodes.Success)
                    return status;
                else
                {
                    try
                    {
                        ADFRuleMachine.Instance.ExportToFile(reqRuleLibrary, FilePath);
                        return GlobalEnumerations.IOReturnCodes.Success;
                    }
                    catch (Exception /*e*/)
                    {
                        // Any exception while writing removes the partial file and is reported as
                        // DiskFull, whatever its cause. An exception in the status check itself
                        // ends as WritingFailed.
                        if (File.Exists(FilePath))
                        {
                            try 
                            {
                                File.Delete(FilePath);
                            }
                            catch (Exception /*e2*/)
                            { }
                        }
                        return GlobalEnumerations.IOReturnCodes.DiskFull;
                    }
                }
            }
            catch (Exception /*e*/)
            { }
            return GlobalEnumerations.IOReturnCodes.WritingFailed;
        }

        public GlobalEnumerations.IOReturnCodes ExportADFRule(ADFRule ADFRuleToSave, string FilePath)
        {
            List<ADFRule> reqRuleLibrary = new List<ADFRule>();
            reqRuleLibrary.Add(ADFRuleToSave);
            // One try covers both the status check and the write, so an exception from either step
            // deletes any file at FilePath. Only an IOException maps to DiskFull; any other
            // exception maps to WritingFailed.
            try
            {
                GlobalEnumerations.IOReturnCodes status = GetFileStatus(FilePath, true);
                if (status != GlobalEnumerations.IOReturnCodes.Success)
                    return status;
                else
                {
                    ADFRuleMachine.Instance.ExportToFile(reqRuleLibrary, FilePath);
                    return GlobalEnumerations.IOReturnCodes.Success;
                }
            }
            catch (Exception e)
            {
                if (File.Exists(FilePath))
                {
                    try { File.Delete(FilePath); }
                    catch (Exception) { }
                }
                if (e is IOException)
                    return GlobalEnumerations.IOReturnCodes.DiskFull;
            }
            return GlobalEnumerations.IOReturnCodes.WritingFailed;
        }

        public GlobalEnumerations.IOReturnCodes ImportADFRule(string FilePath, bool Overwrite, out Dictionary<int, ADFRule> NewRuleLibrary)
        {
            NewRuleLibrary = new Dictionary<int, ADFRule>();
            // Checks the source with GetFileStatus(FilePath, false, 0) and returns its code unless
            // it is Success.
            GlobalEnumerations.IOReturnCodes stat = GetFileStatus(FilePath, false, 0);

            if (stat != GlobalEnumerations.IOReturnCodes.Success)
                return stat;
            try
            {
                // Hands the file and the Overwrite flag to ImportFromFile; any failure there is
                // reported as ReadingFailed before the library is touched again.
                ADFRuleMachine.Instance.ImportFromFile(FilePath, Overwrite);
            }
            catch (Exception /*e*/)
            {
                return GlobalEnumerations.IOReturnCodes.ReadingFailed;
            }
            GlobalEnumerations.IOReturnCodes result = GlobalEnumerations.IOReturnCodes.Success;
            try
            {
                // Reloads the whole library after the import, so the caller gets every stored
                // rule, sorted and numbered, not just the imported ones. Any non-Success reload
                // becomes InvalidData.
                result = GetADFLibrary(out NewRuleLibrary);
                if (result != GlobalEnumerations.IOReturnCodes.Success)
                    return GlobalEnumerations.IOReturnCodes.InvalidData;
                else
                    return GlobalEnumerations.IOReturnCodes.Success;
            }
            catch (Exception /*e*/)
            { }
            return GlobalEnumerations.IOReturnCodes.InvalidData;
        }

        public GlobalEnumerations.ADFReturnCodes SaveRuleToLibrary(ADFRule RuleToSave)
        {
            try
            {
                // Rejects a rule whose name equals an existing rule's name exactly, with a
                // case-sensitive comparison. Otherwise it adds a clone, sorts, and saves the whole
                // library; the clone, not RuleToSave, is what joins the list.
                List<ADFRule> existingRuleLibrary = ADFRuleMachine.Instance.GetADFRuleLibrary();
                ADFRule newRule = RuleToSave.Clone();

                foreach (ADFRule rule in existingRuleLibrary)
                {
                    if (newRule.Name == rule.Name)
                    {
                        return GlobalEnumerations.ADFReturnCodes.DuplicateRuleName;
                    }
                }

                existingRuleLibrary.Add(newRule);
                existingRuleLibrary.Sort();

                // A false save and any exception both return InvalidConfigurationData.
                if (ADFRuleMachine.Instance.SaveRuleToLibrary(existingRuleLibrary))
                    return GlobalEnumerations.ADFReturnCodes.Success;
                else
                    return GlobalEnumerations.ADFReturnCodes.InvalidConfigurationData;
            }
            catch (Exception /*e*/)
            { }
            return GlobalEnumerations.ADFReturnCodes.InvalidConfigurationData;
        }

        public string GetNewADFRuleName(string Name, ObservableCollection<ADFRule> MasterRuleList)
        {
            // Hands a list snapshot of the collection to the name generator in ADFRuleLibrary.
            return ADFRuleLibrary.Instance.GetNewADFRuleName(Name, MasterRuleList.ToList());
        }

        #region NGMBF Stuff
        /// <summary>
        /// This method would post process the DLParsingParameterCat based on the Data Formatting Setting
        /// </summary>
        /// <param name="returnScanner">The scanner to process</param>
        private static void processDLP(Scanner returnScanner)
        {
            try
            {
                // Runs only when raw parameters 645 and 646 both exist and the scanner has a DL
                // parsing category. Otherwise the category is left as it is.
                if (returnScanner.RawParameterDictionary.ContainsKey("646") && returnScanner.RawParameterDictionary.ContainsKey("645") && returnScanner.DLParsingParameterCat != null)
                {
                    DLParsingParaCat dlpCat = returnScanner.DLParsingParameterCat;
                    // Decodes parameter 646's current value into the category through
                    // DLParsingCodec. If the decode throws, the catch leaves DLSetting unchanged.
                    DLParsingCodec.DLPBufferToDLPDom(ref dlpCat, returnScanner.RawParameterDictionary["646"].CurrentValue.Value);
                    // A decoded category that reports itself as default maps to RawOrDefault; any
                    // other category maps to DataFormat.
                    if (dlpCat.IsDefault)
                        returnScanner.DLParsingParameterCat.DLSetting = GlobalEnumerations.DataFormattingSettings.RawOrDefault;
                    else
                        returnScanner.DLParsingParameterCat.DLSetting = GlobalEnumerations.DataFormattingSettings.DataFormat;
                }
            }
            catch (Exception /*e*/)
            { }
        }

        #endregion
    }
}
