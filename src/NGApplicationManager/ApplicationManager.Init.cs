/*
 * Startup and general utilities for the application manager. Init sets resource paths and loads
 * codec definitions, then checks the installed scanner driver against the version limits in the
 * settings and can stop startup through ForceExitEvent. It then reads tuning values from the
 * registry and config-file versions from the settings, creates the scanner, statistics, script,
 * tone and package managers around one shared RSMControl, switches USB scanners to their default
 * mode and starts a background memory thread. The remaining methods load the barcode list, save or
 * delete images and report IOReturnCodes instead of throwing, route a command-line file to a
 * file-clicked event by its extension, and expose vendor and version data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Threading;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using System.Xml;
using NGADFMachine;
using NGSolutionGlobals;
using NGEmailClient;
using NGSMSPackage;
using NGStatistics;
using NGSFDManager;
using NGScannerCommunication;
using NGReporter;
using NGVendor;
using System.ComponentModel;
using Microsoft.Win32;
using System.Xml.Linq;
using NGDLParsingCodec;
using NGMDFCodec;
using NGUDIParsingCodec;
using System.Windows.Forms;

namespace NGApplicationManager
{
    public partial class ApplicationManager : ISFDApplicationManagerHelper, IScannerDataProvider
    {
        #region Public Methods

        /// <summary>
        /// Runs the whole startup sequence in a fixed order: paths and codec definitions first,
        /// then the driver check, then registry and settings values, then the managers that depend
        /// on rsmControl, and last the scanner event hookup and the memory thread.
        /// </summary>
        public void Init()
        {        
            // Runs first, before the barcode list is built, because the barcode names are looked
            // up through localized resources.
            SetLocaleDictionary();
            // The ADF paths are set before anything loads rules, so the rule machine reads its
            // library and codec definition from these locations.
            ParamBarcodes.DataFilePath = Paths.ResourceFilePath + @"\Barcodes";
            ADFRuleMachine.Instance.ADFLibraryPath = Paths.ApplicationData + @"\ADF Library\" + "ADF_RULE_LIBRARY.ADFLIB";
            ADFRuleMachine.Instance.ADFCodecDefPath = Paths.ResourceFilePath + @"\ADF\ADF_CODEC_DEF_1_0.xml";
           
            NGDLParsingCodec.DLParsingCodec.Init(Paths.ResourceFilePath + @"\DLP\DLP_CODEC_DEF_1_0.xml");
            TriggerParameterSettings.Init(Paths.ResourceFilePath + @"\Config\TRIGGER_PARAM_SETTINGS_1.0.xml");
            InitializeBarcodeList(Paths.ResourceFilePath + @"\Barcodes\BarcodeList.xml");
            // Outdated and Updated ask the user what to do, NotFound always ends startup, and Ok
            // falls through with no dialog.
            GlobalEnumerations.DriverStates driverState = checkDriverVersions();
            switch (driverState)
            {
                case GlobalEnumerations.DriverStates.Outdated:
                    DialogResult res = MessageBox.Show("The CoreScanner drivers detected on your PC is outdated and is not recommended for use with this version of 123Scan.\nThough some functionality within 123Scan may operate, it is recommended that the latest drivers be installed to enable full 123Scan functionality.\nClick Yes to open the CoreScanner driver download page to download the latest driver and install. Click No to continue or Cancel to Exit.", "Drivers Outdated", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
                    // No is the only choice that lets startup continue with the outdated driver.
                    if(res == System.Windows.Forms.DialogResult.Cancel)
                    {
                        CleanUp();
                        // forceExit only raises ForceExitEvent, so whether the process actually
                        // ends is up to its subscriber; the code after the switch still runs if
                        // the handler returns.
                        forceExit();
                    }
                    else if(res == System.Windows.Forms.DialogResult.Yes)
                    {
                        try
                        {
                            // A driver URL in the settings takes priority; an empty or missing
                            // value falls back to the vendor's download page text.
                            String url = Resources.GetSettingNode("/appconfig/driver/URL");
                            if (!String.IsNullOrEmpty(url))
                            {
                                Process.Start(url);
                            }
                            else
                            {
                                Process.Start(VendorData.Instance.GetVendorText(VendorTextKey.DriverDownloadPage));
                            }
                        }
                        catch (Win32Exception w32Error)
                        {
                            // Every Win32Exception is caught here, so one with any other error
                            // code is dropped without a message and never reaches the general
                            // catch below.
                            if (w32Error.ErrorCode == -2147467259)
                                MessageBox.Show(w32Error.Message);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                        // Once the download page has been opened, or has failed to open, startup
                        // still ends, because the user chose to install a new driver.
                        CleanUp();
                        forceExit();
                    }
                    break;
                case GlobalEnumerations.DriverStates.Updated:
                    // OK continues with the newer driver; only Cancel ends startup.
                    DialogResult result = MessageBox.Show("The CoreScanner drivers detected on your PC is updated and is not recommended for use with this version of 123Scan.\nThough some functionality within 123Scan may operate, it is recommended that the latest 123Scan be installed to enable full 123Scan functionality.\nClick OK to continue or Cancel to Exit.", "Drivers Outdated", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                    if (result == System.Windows.Forms.DialogResult.Cancel)
                    {
                        CleanUp();
                        forceExit();
                    }
                    break;
                case GlobalEnumerations.DriverStates.NotFound:
                    // With no driver there is no choice to offer, so the only button is OK and the
                    // exit follows.
                    MessageBox.Show("Unable to find Scanner Drivers, 123Scan cannot be launched. Please reinstall 123Scan to fix the issue", "Driver Not Found", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    CleanUp();
                    forceExit();
                    break;
            }
            // The SMS manager is created here and later feeds SFDManager; when it comes back null,
            // no SFD manager is created.
            smsPackageManager = SMSPackageManager.GetManager(Paths.ResourceFilePath + @"\SMS\SMSDataDef.xml");
            String path = Resources.GetSettingNode("/appconfig/settings/scanners/registry-location");
            String key = Resources.GetSettingNode("/appconfig/settings/scanners/trigger-for-scanner-entries-in-registry-count-registry-key");
            String interval = Resources.GetSettingNode("/appconfig/settings/scanners/trigger-for-scanner-entries-in-registry-interval-registry-key");
            // Registry.GetValue returns null only when the key path itself is missing; a missing
            // value name gives the default instead. Both counters are read only when the key
            // exists, and their current values serve as defaults, so an absent value keeps the
            // built-in setting.
            if (Microsoft.Win32.Registry.GetValue(path, key, 400) != null)
            {
                TriggerForScannerEntriesInRegistryCount = Convert.ToInt32(Microsoft.Win32.Registry.GetValue(path, key, TriggerForScannerEntriesInRegistryCount));
                TriggerForScannerEntriesInRegistryInterval = Convert.ToInt32(Microsoft.Win32.Registry.GetValue(path, interval, TriggerForScannerEntriesInRegistryInterval));
            }
            String firmwareUpdateRetryKey = Resources.GetSettingNode("/appconfig/settings/scanners/firmware-update-retry-count");
            // Gives 2 when the value name is missing and null when the key path is missing; in the
            // null case firmwareUpdateRetryCount keeps its current value.
            var oFiermwareUpdateRetryCount = Microsoft.Win32.Registry.GetValue(path, firmwareUpdateRetryKey, 2);           
            if (oFiermwareUpdateRetryCount != null)
            {               
                firmwareUpdateRetryCount = Convert.ToInt32(oFiermwareUpdateRetryCount);
            }
            String saveFlexiScriptRegistryKey = Resources.GetSettingNode("/appconfig/settings/scanners/save-flexiscript-to-application-scripts-folder-registry-key");
            int regConfiguredVal = 0;
            if (Microsoft.Win32.Registry.GetValue(path, saveFlexiScriptRegistryKey, regConfiguredVal) != null)
            {
                // Convert.ToBoolean turns any non-zero number into true, so a stored 1 enables
                // saving scripts to the folder and 0 disables it; both codecs always get the same
                // setting.
                bool SFScanfToFol = Convert.ToBoolean(Microsoft.Win32.Registry.GetValue(path, saveFlexiScriptRegistryKey, regConfiguredVal));
                MDFCodec.EnableSavingFlexiScript = SFScanfToFol;
                UDICodec.EnableSavingFlexiScript = SFScanfToFol;
            }
            else
            {
                // A missing registry key turns script saving off for both codecs.
                MDFCodec.EnableSavingFlexiScript = false;
                UDICodec.EnableSavingFlexiScript = false;
            }

            
            try
            {
                string versionString = Resources.GetSettingNode("/appconfig/settings/config-file/default-version");
                // A missing or unparsable default version falls back to 1.00, which is Major 1 and
                // Minor 0.
                _defaultConfigVersion = new Version(versionString);
            }
            catch (Exception)
            {
                _defaultConfigVersion = new Version("1.00");
            }

            try
            {
                String versionListString = Resources.GetSettingNode("/appconfig/settings/config-file/compatible-versions");
                if (String.IsNullOrEmpty(versionListString))
                {
                    _compatibleConfigVersions = new List<Version>();
                }
                else if (versionListString.Contains(","))
                {
                    // For example "1.00,2.00" gives the list [1.0, 2.0]; if the default were 3.0,
                    // the check below would replace it with 1.0, the first compatible version.
                    _compatibleConfigVersions = versionListString.Split(',').ToList().Select(o => new Version(o)).ToList();
                }
                else
                {
                    _compatibleConfigVersions.Add(new Version(versionListString.Trim()));
                }

                // An empty list means no restriction, so the default version is kept as it is.
                if ((_compatibleConfigVersions.Count > 0) && (!_compatibleConfigVersions.Contains(_defaultConfigVersion)))
                {
                    _defaultConfigVersion = _compatibleConfigVersions[0];
                }
            }
            catch (Exception)
            {
                // Any failure while parsing leaves an empty list, which places no restriction on
                // the default or special version.
                _compatibleConfigVersions = new List<Version>();
            }
            // getting Special Scanner model config file
            try
            {
                String versionString = Resources.GetSettingNode("/appconfig/settings/config-file/special-version");
                // The special version falls back to the default when it is missing, unparsable, or
                // not in a non-empty compatible list.
                _specialConfigVersion = new Version(versionString);
                if ((_compatibleConfigVersions.Count > 0) && (!_compatibleConfigVersions.Contains(_specialConfigVersion)))
                {
                    _specialConfigVersion = _defaultConfigVersion;
                }
            }
            catch (Exception)
            {
                _specialConfigVersion = _defaultConfigVersion;
            }

            try
            {
                String specialconfigModelList = Resources.GetSettingNode("/appconfig/settings/config-file/special-version-models");
                // A list like "A,B" gives ["A","B"] with no trimming of the entries, while a
                // single model is trimmed.
                _specilConfigScannerModels = string.IsNullOrEmpty(specialconfigModelList) ? new List<string>() : specialconfigModelList.Split(',').ToList();
                
                if (string.IsNullOrEmpty(specialconfigModelList))
                {
                    _specilConfigScannerModels = new List<string>();
                }
                else if (specialconfigModelList.Contains(","))
                {
                    _specilConfigScannerModels = specialconfigModelList.Split(',').ToList();
                }
                else
                {
                    _specilConfigScannerModels = new List<string> { specialconfigModelList.Trim() };
                }
              
            }
            catch (Exception)
            {
                _specilConfigScannerModels = new List<string>();
            }
            String showUninstrumentedstatisticsKey = Resources.GetSettingNode("/appconfig/settings/scanners/show-uninstrumented-statistics-registry-key");
            regConfiguredVal = 0;
            // The && stops at a missing key, so the second read and the conversion run only when
            // the key path exists; a missing key means the statistics stay hidden.
            bool showUninstrumentedstatistics = Microsoft.Win32.Registry.GetValue(path, showUninstrumentedstatisticsKey, regConfiguredVal) != null && Convert.ToBoolean(Microsoft.Win32.Registry.GetValue(path, showUninstrumentedstatisticsKey, regConfiguredVal));
            // rsmControl is created before the statistics, DSL and scan-tone managers because each
            // of them is handed this same instance.
            rsmControl = RSMControl.Instance(_AppManager);
            statisticsManager = StatisticsManager.GetManager(Paths.ResourceFilePath + @"\STAT\STATDataDef.xml", rsmControl, showUninstrumentedstatistics);
            dsl = DSLManager.Instance;
            dsl.Init(rsmControl);
            fsm = FlexiScriptManager.Instance;
            scantonemanager = ScanToneManager.Instance;
            scantonemanager.Init(rsmControl);
            if (smsPackageManager != null)
            {
                SMSPackage smsPack = smsPackageManager.GetSMSPackage();
                sfdManager = SFDManager.GetManager(smsPack, this);
            }

            spciControl = SPCIControl.Instance();

            // Maps each enum member's name to its integer value, so a member whose value is 5 is
            // stored as its name paired with 5.
            foreach (var s in Enum.GetValues(typeof(BeeperLEDCodeLS3578)))
            {
                BeeperLEDCodesLS3578.Add(Enum.GetName(typeof(BeeperLEDCodeLS3578), s), (int)s);
            }
            foreach (var s in Enum.GetValues(typeof(BeeperLEDCodeLS4278)))
            {
                BeeperLEDCodesLS4278.Add(Enum.GetName(typeof(BeeperLEDCodeLS4278), s), (int)s);
            }
            // this piece of code is added to interop with CoreScanner and switch the state of the USB Scanners to default serial mode by default
            foreach (RSMScanner rsmScanner in rsmControl.GetLocalScannerListRaw())
            {
                if (rsmScanner.ScannerType == GlobalEnumerations.ScannerCommunicationMode.USBIBMHID || rsmScanner.ScannerType == GlobalEnumerations.ScannerCommunicationMode.USBIBMSSI)
                {
                    RSMScanner rsmScannerObj = rsmScanner;
                    rsmControl.RefreshScanner(ref rsmScannerObj);
                    // Only the two USB IBM modes are switched; scanners in other modes are left as
                    // found.
                    SetRSMScannerStateAsync(rsmScannerObj, GlobalEnumerations.RSMScannerStates.Default);
                }
            }
            // Auto-switching is turned on only after the initial USB scanners have been reset, and
            // the discovery handler is attached after that, so the loop above handles only
            // scanners already present.
            rsmControl.SetCoreScannerAutoSwitching(true);
            RSMDriverVersion = new Version("2.0.0.1");
            rsmControl.ScannersFound += new RSMScannerDiscoveryEventHandler(rsmControl_ScannersFound);

            memoryManagerThread = new Thread(memoryManager);
            // A background thread does not keep the process alive when the UI closes.
            memoryManagerThread.IsBackground = true;
            // Copies the UI thread's cultures so that formatting and resource lookups on the
            // memory thread match the user's locale.
            memoryManagerThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            memoryManagerThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            memoryManagerThread.Start();
        }

        /// <summary>
        /// Does nothing when the file is missing, which leaves BarcodeListObj unchanged. The query
        /// is deferred, so a malformed element makes the foreach throw.
        /// </summary>
        private void InitializeBarcodeList(string BarcodeListPath)
        {
            if (File.Exists(BarcodeListPath))
            {
                XElement doc = XElement.Load(BarcodeListPath);
                // index and the text-id of CodeType are required integers, and CodeType, ADFValue
                // and Barcode must be present; MDFValue is optional and becomes an empty string.
                // ADFValue is parsed as hexadecimal, so "1A" gives 26.
                var BarcodeList = from c in doc.Elements("Barcode")
                                  select new { index = (int)c.Attribute("index"), 
                                               codeType = c.Element("CodeType").Value, 
                                               textID = (int)c.Element("CodeType").Attribute("text-id") ,
                                               name = GetValueFromResourceFile(c.Element("CodeType"),c.Element("CodeType").Attribute("name").Value),
                                               mdfvalue = c.Element("MDFValue") !=null? c.Element("MDFValue").Value :"",
                                               adfvalue = Convert.ToInt32(c.Element("ADFValue").Value, 16),
                                               barcode = c.Element("Barcode").Value
                                  };
                foreach (var item in BarcodeList)
                {
                    BarcodeListObj.Add(new NGSolutionGlobals.BarcodeList(item.codeType, item.name, item.textID, item.mdfvalue, item.adfvalue, item.index, item.barcode));
                }
            }
        }

        /// <summary>
        /// Looks up the localized name under "K_" plus the text-id, so text-id 12 uses the resource
        /// key K_12. Without a text-id, or when the lookup throws, the passed-in value is returned;
        /// a key that is simply absent gives ResourceManager's null.
        /// </summary>
        private string GetValueFromResourceFile(XElement element, string value)
        {
            try
            {
                if (element.Attribute("text-id") == null)
                {
                    return value;
                }
                string strID = "K_" + element.Attribute("text-id").Value;
                value = Properties.BarcodeListRes.ResourceManager.GetString(strID);
                return value;
            }
            catch (Exception ex) { Trace.WriteLine("Localization Ex: " + ex.Message); }
            return value;
        }

        /// <summary>
        /// Returns a new list holding only the barcodes that have a non-empty MDFValue; the result
        /// is null only when BarcodeListObj itself is null, and empty when nothing matches.
        /// </summary>
        public List<BarcodeList> GetBarcodeListForMDF()
        {
            if (BarcodeListObj != null)
            {
                List<BarcodeList> BarcodeForMDFList = new List<NGSolutionGlobals.BarcodeList>();
                BarcodeForMDFList.AddRange(BarcodeListObj.Where(blist => !string.IsNullOrEmpty(blist.MDFValue)));
                return BarcodeForMDFList;
            }
            return null;
        }

        
        public event EventHandler ForceExitEvent;

        private void forceExit()
        {
            if (ForceExitEvent != null)
            {
                ForceExitEvent.Invoke(this, new EventArgs());
            }
        }
        /// <summary>
        /// Works in two modes. With no registry location or key in the settings it compares the
        /// driver files' own versions; otherwise it compares a version string read from the
        /// registry. An empty driver section means NotFound.
        /// </summary>
        private GlobalEnumerations.DriverStates checkDriverVersions()
        {
            
            if (Resources.GetSettingXML("/appconfig/driver") == "")
                return GlobalEnumerations.DriverStates.NotFound;
            string registryPath = "";
            string registryKey = "";
            registryPath = Resources.GetSettingNode("/appconfig/driver/registry-location");
            registryKey = Resources.GetSettingNode("/appconfig/driver/registry-key");
            if (registryPath == "" || registryKey == "")
            {
                try
                {
                    String sDriverDir = Resources.GetSettingNode("/appconfig/driver/driver-folder");
                    XmlDocument driverConfig = new XmlDocument();
                    // The folder in the settings may contain %ProgramFiles%, which is replaced
                    // with the real Program Files path.
                    sDriverDir = sDriverDir.Replace("%ProgramFiles%", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
                    driverConfig.LoadXml(Resources.GetSettingXML("/appconfig/driver"));
                    XmlNodeList fileVersions = driverConfig.SelectNodes("/driver/minimum-compatibility/file-versions/file");
                    // Every file listed under minimum-compatibility must exist, or the result is
                    // NotFound. All minimum checks run before any maximum check, so a file that is
                    // too old reports Outdated even when another file is too new.
                    foreach (XmlNode nde in fileVersions)
                    {
                        if (nde.Name == "file")
                        {
                            if (File.Exists(sDriverDir + @"\" + nde.Attributes["name"].Value))
                            {
                                FileVersionInfo vi = FileVersionInfo.GetVersionInfo(sDriverDir + @"\" + nde.Attributes["name"].Value);
                                Version minVersion = new Version(nde.InnerText);
                                Version deviceVersion = new Version(vi.FileMajorPart, vi.FileMinorPart,vi.FileBuildPart, vi.FilePrivatePart);
                                if (deviceVersion < minVersion)
                                    return GlobalEnumerations.DriverStates.Outdated;
                            }
                            else
                            {  return GlobalEnumerations.DriverStates.NotFound;}
                        }
                    }
                    XmlNodeList fileMaxVersions = driverConfig.SelectNodes("/driver/maximum-compatibility/file-versions/file");
                    foreach (XmlNode nde1 in fileMaxVersions)
                    {
                        if (nde1.Name == "file")
                        {
                            // Files listed under maximum-compatibility that do not exist are
                            // skipped instead of failing the check.
                            if (File.Exists(sDriverDir + @"\" + nde1.Attributes["name"].Value))
                            {
                                FileVersionInfo vi = FileVersionInfo.GetVersionInfo(sDriverDir + @"\" + nde1.Attributes["name"].Value);
                                Version maxVersion = new Version(nde1.InnerText);
                                Version deviceVersion = new Version(vi.FileMajorPart, vi.FileMinorPart, vi.FileBuildPart, vi.FilePrivatePart);
                                if (deviceVersion > maxVersion)
                                    return GlobalEnumerations.DriverStates.Updated;
                            }
                        }
                    }
                    return GlobalEnumerations.DriverStates.Ok;
                }
                catch (Exception)
                {
                    // Any error in the file-based check, such as a bad version string or a missing
                    // name attribute, is reported as NotFound.
                    return GlobalEnumerations.DriverStates.NotFound;
                }
            }
            if (Registry.GetValue(registryPath, registryKey, "0.0.0.0") == null)
                return GlobalEnumerations.DriverStates.NotFound;
            Version deviceDriverVersion = new Version((String)Registry.GetValue(registryPath, registryKey, "0.0.0.0"));
            if (deviceDriverVersion == new Version("0.0.0.0"))
                return GlobalEnumerations.DriverStates.NotFound;
            // The minimum registry version is required; the maximum below is optional and applies
            // only when it is set and greater than 0.0.0.0.
            Version minimumDriverVersion = new Version(Resources.GetSettingNode("/appconfig/driver/minimum-compatibility/registry-version"));
            
            if (deviceDriverVersion < minimumDriverVersion)
                return GlobalEnumerations.DriverStates.Outdated;
            String sMaxDriverVersion = Resources.GetSettingNode("/appconfig/driver/maximum-compatibility/registry-version");
            if (sMaxDriverVersion != "")
            {
                Version maxDriverVersion = new Version(sMaxDriverVersion);
                if (maxDriverVersion > new Version("0.0.0.0"))
                    if (deviceDriverVersion > maxDriverVersion)
                        return GlobalEnumerations.DriverStates.Updated;
            }
            return GlobalEnumerations.DriverStates.Ok;
        }

        //Generic Platform Utility
        public GlobalEnumerations.IOReturnCodes DeleteImageFile(string path)
        {
            // Reports every outcome as a return code instead of throwing: OK after a delete,
            // FileNotFound for a missing file and for any exception not mapped otherwise.
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                else
                {
                    return GlobalEnumerations.IOReturnCodes.FileNotFound;
                }
            }
            catch (Exception ex)
            {
                if (ex is UnauthorizedAccessException)
                {
                    return GlobalEnumerations.IOReturnCodes.AccessDenied;
                }
                else if (ex is DirectoryNotFoundException || ex is NotSupportedException ||

                    ex is PathTooLongException)
                {
                    return GlobalEnumerations.IOReturnCodes.FileNotFound;
                }
                else if (ex is IOException && ex.Message.ToLower().Contains(Properties.NGApplicationManagerRes.UsedByAnotherProcess_Message))
                {
                    return GlobalEnumerations.IOReturnCodes.FileInUse;
                }

                return GlobalEnumerations.IOReturnCodes.FileNotFound;
            }

            return GlobalEnumerations.IOReturnCodes.OK;
        }

        /// <summary>
        /// Writes the image in the format chosen by the file extension, compared without regard to
        /// case. Any extension other than .png, .jpg or .gif, including .jpeg, is written as BMP.
        /// </summary>
        public GlobalEnumerations.IOReturnCodes SaveImageToPC(string filename, BitmapSource image, bool overWrite)
        {
            try
            {
                // An existing file is refused unless overWrite is set; when it is set, the old
                // file is deleted first and a new one is created.
                if (File.Exists(filename) & !overWrite)
                {
                    return GlobalEnumerations.IOReturnCodes.OverwriteDenied;
                }
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }
                using (FileStream stream = new FileStream(filename, FileMode.Create))
                {
                    switch (System.IO.Path.GetExtension(filename).ToUpper())
                    {
                        case ".PNG":
                            PngBitmapEncoder pngEncoder = new PngBitmapEncoder();
                            pngEncoder.Frames.Add(BitmapFrame.Create(image));
                            pngEncoder.Save(stream);
                            break;
                        case ".JPG":
                            JpegBitmapEncoder jpegEncoder = new JpegBitmapEncoder();
                            jpegEncoder.Frames.Add(BitmapFrame.Create(image));
                            jpegEncoder.Save(stream);
                            break;
                        case ".GIF":
                            GifBitmapEncoder gifEncoder = new GifBitmapEncoder();
                            gifEncoder.Frames.Add(BitmapFrame.Create(image));
                            gifEncoder.Save(stream);
                            break;
                        case ".BMP":
                        default:
                            BmpBitmapEncoder bmpEncoder = new BmpBitmapEncoder();
                            bmpEncoder.Frames.Add(BitmapFrame.Create(image));
                            bmpEncoder.Save(stream);
                            break;
                    }
                }

                return GlobalEnumerations.IOReturnCodes.OK;
            }
            catch (Exception ex)
            {
                if (ex is UnauthorizedAccessException)
                {
                    return GlobalEnumerations.IOReturnCodes.AccessDenied;
                }
                else if (ex is DirectoryNotFoundException || ex is NotSupportedException ||

                    ex is PathTooLongException)
                {
                    return GlobalEnumerations.IOReturnCodes.FileNotFound;
                }
                else if(ex is IOException)
                {
                    if (ex.Message.ToLower().Contains(Properties.NGApplicationManagerRes.UsedByAnotherProcess_Message))
                    {
                        return GlobalEnumerations.IOReturnCodes.FileInUse;
                    }
                    else if (ex.Message.ToLower().Contains(Properties.NGApplicationManagerRes.NotEnoughSpace))
                    {
                        // The FileStream has already been closed by the using block, so the
                        // partial file can be deleted; a failed delete is ignored and NoSpace is
                        // still returned.
                        if (File.Exists(filename))
                        {
                            try
                            {
                                File.Delete(filename);
                            }
                            catch (Exception) { }
                        }
                        return GlobalEnumerations.IOReturnCodes.NoSpace;
                    }
                }
                return GlobalEnumerations.IOReturnCodes.FileNotFound;
            }
        }

        /// <summary>
        /// Takes raw image bytes, which must be a MemoryStream, and returns Invalid for anything
        /// else. When the target extension matches the original image type the bytes are copied
        /// unchanged; otherwise they are decoded and encoded again.
        /// </summary>
        public GlobalEnumerations.IOReturnCodes SaveImageToPC(string filename, object rawImage, bool overWrite, GlobalEnumerations.ImageTypes originalImageType)
        {
            try
            {
                if (!(rawImage is MemoryStream)) return GlobalEnumerations.IOReturnCodes.Invalid;
                MemoryStream image = (MemoryStream)rawImage;
                // MemoryStream.WriteTo copies the whole buffer whatever the position, but
                // BitmapFrame.Create reads from the current position, so the rewind matters for
                // the encoding branch.
                image.Position = 0;
                if (File.Exists(filename) & !overWrite)
                {
                    return GlobalEnumerations.IOReturnCodes.OverwriteDenied;
                }
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }
                using (FileStream stream = new FileStream(filename, FileMode.Create))
                {
                    // Compares against the enum member's name with a leading dot, and the
                    // extension is upper-cased, so a raw copy happens only when that name is upper
                    // case, for example a member JPG matching "photo.jpg".
                    if (System.IO.Path.GetExtension(filename).ToUpper() == "." + originalImageType.ToString())
                    {
                        image.WriteTo(stream);
                    }
                    else
                    {
                        switch (System.IO.Path.GetExtension(filename).ToUpper())
                        {
                            case ".PNG":
                                PngBitmapEncoder pngEncoder = new PngBitmapEncoder();
                                pngEncoder.Frames.Add(BitmapFrame.Create(image));
                                pngEncoder.Save(stream);
                                break;
                            case ".JPG":
                                JpegBitmapEncoder jpegEncoder = new JpegBitmapEncoder();
                                jpegEncoder.Frames.Add(BitmapFrame.Create(image));
                                jpegEncoder.Save(stream);
                                break;
                            case ".GIF":
                                GifBitmapEncoder gifEncoder = new GifBitmapEncoder();
                                gifEncoder.Frames.Add(BitmapFrame.Create(image));
                                gifEncoder.Save(stream);
                                break;
                            case ".BMP":
                            default:
                                BmpBitmapEncoder bmpEncoder = new BmpBitmapEncoder();
                                bmpEncoder.Frames.Add(BitmapFrame.Create(image));
                                bmpEncoder.Save(stream);
                                break;
                        }
                    }
                }

                return GlobalEnumerations.IOReturnCodes.OK;
            }
            catch (Exception ex)
            {
                if (ex is UnauthorizedAccessException)
                {
                    return GlobalEnumerations.IOReturnCodes.AccessDenied;
                }
                else if (ex is DirectoryNotFoundException || ex is NotSupportedException ||

                    ex is PathTooLongException)
                {
                    return GlobalEnumerations.IOReturnCodes.FileNotFound;
                }
                else if (ex is IOException)
                {
                    if (ex.Message.ToLower().Contains(Properties.NGApplicationManagerRes.UsedByAnotherProcess_Message))
                    {
                        return GlobalEnumerations.IOReturnCodes.FileInUse;
                    }
                    else if (ex.Message.ToLower().Contains(Properties.NGApplicationManagerRes.NotEnoughSpace))
                    {
                        // As in the other overload, the stream is already closed here, so the
                        // partial file can be removed before NoSpace is returned.
                        if (File.Exists(filename))
                        {
                            try
                            {
                                File.Delete(filename);
                            }
                            catch (Exception) { }
                        }
                        return GlobalEnumerations.IOReturnCodes.NoSpace;
                    }
                }
                return GlobalEnumerations.IOReturnCodes.FileNotFound;
            }
        }

        /// <summary>
        /// Raises one file-clicked event whose file type comes from the lower-cased extension,
        /// together with the result of IsValidFile for that type.
        /// </summary>
        public void CommandLineParameterRecieved(string Filename)
        {
            if (File.Exists(Filename))
            {
                FileInfo fileInfo = new FileInfo(Filename);
                string extension = fileInfo.Extension.ToLower();
                switch (extension)
                {
                    case ".scncfg":
                        NGEvents.GetManager().FileClickedEventRaiser(new FileClickedEventArgs(Filename, GlobalEnumerations.FileTypes.ScannerConfigurationFile, IsValidFile(Filename, GlobalEnumerations.FileTypes.ScannerConfigurationFile)));
                        break;
                    case ".adf":
                        NGEvents.GetManager().FileClickedEventRaiser(new FileClickedEventArgs(Filename, GlobalEnumerations.FileTypes.ADFFile, IsValidFile(Filename, GlobalEnumerations.FileTypes.ADFFile)));
                        break;
                    case ".adflib":
                        NGEvents.GetManager().FileClickedEventRaiser(new FileClickedEventArgs(Filename, GlobalEnumerations.FileTypes.ADFLIBFile, IsValidFile(Filename, GlobalEnumerations.FileTypes.ADFLIBFile)));
                        break;
                    case ".scnplg":
                        // Plugin files are passed on as OK with no validation step.
                        NGEvents.GetManager().FileClickedEventRaiser(new FileClickedEventArgs(Filename, GlobalEnumerations.FileTypes.ScannerPluginFile, GlobalEnumerations.IOReturnCodes.OK));
                        break;
                    case ".smspkg":
                        NGEvents.GetManager().FileClickedEventRaiser(new FileClickedEventArgs(Filename, GlobalEnumerations.FileTypes.ScannerSMSPackageFile, IsValidFile(Filename, GlobalEnumerations.FileTypes.ScannerSMSPackageFile)));
                        break;
                    // Both .scnstc and .stgstc are treated as scanner statistic files.
                    case ".scnstc":
                        NGEvents.GetManager().FileClickedEventRaiser(new FileClickedEventArgs(Filename, GlobalEnumerations.FileTypes.ScannerStatisticFile, IsValidFile(Filename, GlobalEnumerations.FileTypes.ScannerStatisticFile)));
                        break;
                    case ".stgstc":
                        NGEvents.GetManager().FileClickedEventRaiser(new FileClickedEventArgs(Filename, GlobalEnumerations.FileTypes.ScannerStatisticFile, IsValidFile(Filename, GlobalEnumerations.FileTypes.ScannerStatisticFile)));
                        break;
                    case ".stgcfg":
                        NGEvents.GetManager().FileClickedEventRaiser(new FileClickedEventArgs(Filename, GlobalEnumerations.FileTypes.ScannerStagingMachineUsbFile, IsValidFile(Filename, GlobalEnumerations.FileTypes.ScannerStagingMachineUsbFile)));
                        break;
                    case ".sfdpkg":
                        NGEvents.GetManager().FileClickedEventRaiser(new FileClickedEventArgs(Filename, GlobalEnumerations.FileTypes.ScannerSFDPackageFile, IsValidFile(Filename, GlobalEnumerations.FileTypes.ScannerSFDPackageFile)));
                        break;

                    // Any other extension is treated as a compatibility file.
                    default:
                        NGEvents.GetManager().FileClickedEventRaiser(new FileClickedEventArgs(Filename, GlobalEnumerations.FileTypes.CompatibilityFile, IsValidFile(Filename, GlobalEnumerations.FileTypes.CompatibilityFile)));
                        break;
                }

            }
            else
            {
                // A path that does not exist is still reported, as a compatibility file, so the
                // validity result decides how the event is handled.
                NGEvents.GetManager().FileClickedEventRaiser(new FileClickedEventArgs(Filename, GlobalEnumerations.FileTypes.CompatibilityFile, IsValidFile(Filename, GlobalEnumerations.FileTypes.CompatibilityFile)));
            }
        }

        /// <summary>
        /// Re-encodes the vendor image as PNG into memory and loads it back as a BitmapImage. Any
        /// failure, including a missing key, returns null.
        /// </summary>
        public BitmapSource GetVendorImage(string Key)
        {
            try
            {
                BitmapSource imageSource = VendorInfo.GetImage(Key);
                MemoryStream stream = new MemoryStream();
                PngBitmapEncoder enc = new PngBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(imageSource));
                enc.Save(stream);
                // The stream is rewound so the BitmapImage decoder starts at the first byte
                // written by the encoder.
                stream.Seek(0, SeekOrigin.Begin);
                BitmapImage bi = new BitmapImage();
                bi.BeginInit();
                bi.StreamSource = stream;
                bi.EndInit();
                return bi;
            }
            catch { }
            return null;
        }

        public string GetVendorText(string Key)
        {
            return VendorInfo.GetText(Key);
        }

        public bool IsOEM
        {
            get
            {
                return VendorInfo.IsOEM;
            }
        }

        public string GetApplicationVersionNumber()
        {
            try
            {
                Version applicationVersion = new Version(Resources.GetSettingNode("/appconfig/application/version"));
                return (applicationVersion.Major.ToString() + "." + applicationVersion.Minor.ToString());
            }
            catch (Exception) { return "1.0"; }
        }
        public string GetApplicationBuildNumber()
        {
            try
            {
                Version applicationVersion = new Version(Resources.GetSettingNode("/appconfig/application/version"));
                return (applicationVersion.Build.ToString() + "." + applicationVersion.Revision.ToString());
            }
            catch (Exception) { return "0.0"; }
        }
        public bool IsPreAlpha()
        {
            try
            {
                // The application type is compared in lower case, so "PreAlpha" also matches; a
                // missing setting throws inside the try and gives false.
                return (Resources.GetSettingNode("/appconfig/application/type").ToLower() == "prealpha");
            }
            catch (Exception) { return false; }
        }
        public bool IsBeta()
        {
            try
            {
                return (Resources.GetSettingNode("/appconfig/application/type").ToLower() == "beta");
            }
            catch (Exception) { return false; }
        }
        public bool IsAlpha()
        {
            try
            {
                return (Resources.GetSettingNode("/appconfig/application/type").ToLower() == "alpha");
            }
            catch (Exception) { return false; }
        }
        #endregion
    }
}
