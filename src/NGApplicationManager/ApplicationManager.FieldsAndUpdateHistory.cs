/*
 * Holds the shared state of the application manager singleton and reacts to web service events.
 * That state covers report objects, web-update bookkeeping, the plugin manager and the Synapse
 * codec. The manifest-URL, manifest-download and plugin-list handlers update fields under a lock
 * on appUpdateManifest or allPlugins, then call Monitor.PulseAll on that object. Any thread
 * blocked in Monitor.Wait on it wakes and must read the fields and the state flags to learn the
 * outcome. Invalid download URLs are kept, matched to plugins, and used to move plugins out of the
 * new-plugin list. UpdateCheckForUpdateHistory puts a summary of each check that found updates at
 * the top of the history file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.NetworkInformation;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Threading;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Windows;
using System.Collections.ObjectModel;
using Microsoft.Win32;


//import various namespaces
using NGWebServiceManager;
using NGReporter;
using NGStatistics;
using NGScannerCommunication;
using NGSolutionGlobals;
using NGSynapseCodec;
using NGPluginManager;
using NGVendor;

namespace NGApplicationManager
{
    public partial class ApplicationManager : ISFDApplicationManagerHelper, IScannerDataProvider
    {
        //Data
        private object lockObject = new object();
        private object lockObject2 = new object();
        
        //Synapse object
        private SynapseCodec synapseCodec = new SynapseCodec(String.Concat(Paths.ResourceFilePath, "\\Synapse\\SynapseBufferMeta.xml"));
        
        // Report Object Declaration
        public BarcodeReport BarcodeReportObj = new BarcodeReport();
        private SummaryReport SummaryReportObj = new SummaryReport();
        private SMSReport SMSReportObj = new SMSReport();
        private StagingReport StagingReportObj = new StagingReport();
        private StagingScannerListReport StagingScannerListReportObj = new StagingScannerListReport();
        /// <summary>
        /// The same report class is built with true here and with false on the next line, and the
        /// field names pair these with the online and offline lists.
        /// </summary>
        private StagingOnlineScannerListReport StagingOnlineScannerListReportObj = new StagingOnlineScannerListReport(true);
        private StagingOnlineScannerListReport StagingOfflineScannerListReportObj = new StagingOnlineScannerListReport(false);
        private DataViewReport DataViewReportObj = new DataViewReport();
        private SingleBarcodeReport SingleBarcodeReportObj = new SingleBarcodeReport();
        /// <summary>
        /// Each pairing, communication, defaults, reboot and trigger barcode has its own
        /// SingleBarcodeReport instance, so no two of them share one object.
        /// </summary>
        private SingleBarcodeReport PairingHostBarcodeReportObj = new SingleBarcodeReport();
        private SingleBarcodeReport PairingCradleBarcodeReportObj = new SingleBarcodeReport();
        private SingleBarcodeReport PairingSPPMasterBarcodeReportObj = new SingleBarcodeReport();
        private SingleBarcodeReport PairingSPPSlaveBarcodeReportObj = new SingleBarcodeReport();
        private SingleBarcodeReport PairingHIDPSlaveBarcodeReportObj = new SingleBarcodeReport();
        private SingleBarcodeReport USBCommBarcodeReportObj = new SingleBarcodeReport();
        private SingleBarcodeReport SPCIBarcodeReportObj = new SingleBarcodeReport();
        private SingleBarcodeReport DefaultsBarcodeReportObj = new SingleBarcodeReport();
        private SingleBarcodeReport RebootScannerBarcodeReportObj = new SingleBarcodeReport();
        private SingleBarcodeReport TriggerBarcodeReportObj = new SingleBarcodeReport();
        private DLParsingReport DLParsingReportObj = new DLParsingReport();
        private UDIParsingReport UDIParsingReportObj = new UDIParsingReport();
        private BiOpticReport BiOpticReportObj = new BiOpticReport();
        private StatisticsReport StatisticsReportObj = new StatisticsReport();
        private StagingReportInfo sInfo = new StagingReportInfo();
        /// <summary>
        /// The single-barcode report type starts as NOREAD until another type is assigned.
        /// </summary>
        private NGReporter.BarcodeTypes SingleBarcodeReportType = NGReporter.BarcodeTypes.NOREAD;
        /// <summary>
        /// Starts at -1, a value no zero-based list index can equal.
        /// </summary>
        private int SavedMilSizeIndex = -1;

        // Number of barcodes a plugin can provide per page, saved here so that can be referenced later if a scanner for
        // settings being printed on a plugin report gets disconnected while a report is open.
        private int plugInMaxBarcodesPerPage = 6;

        //web services variables 
        object syncObj = new object();
        /// <summary>
        /// Per-check update result; UpdateCheckForUpdateHistory takes its own WebUpdates argument,
        /// and that parameter hides this field inside the method.
        /// </summary>
        WebUpdates webUpdates = new WebUpdates();
        /// <summary>
        /// Filled by updateCorruptedPluginListWithInvalidUrls and handed by reference to
        /// WebUpdates.CorruptedPlugins in modifyWebUpdatesWithCorruptedPlugins, so later additions
        /// show up there too.
        /// </summary>
        List<ScannerPlugInVersion> corruptedPluginList = new List<ScannerPlugInVersion>();
        /// <summary>
        /// Written by the all-plugins handler, which also uses this object as its lock and pulse
        /// target.
        /// </summary>
        WebUpdates allPlugins = new WebUpdates ();
        /// <summary>
        /// Replaced, not merged, by each download-list event, so it holds only the invalid URLs
        /// from the most recent event.
        /// </summary>
        List<string> invalidUrls = new List<string>();

        /// <summary>
        /// Holds the manifest URL, or an empty string when the query did not complete with a URL;
        /// written under the lock on appUpdateManifest.
        /// </summary>
        string appUpdateManifestDownloadURL = "";
        /// <summary>
        /// Besides holding manifest data, this object is the monitor for both manifest handlers,
        /// and its Version is written into the update history.
        /// </summary>
        NGAppUpdateManifest appUpdateManifest = new NGAppUpdateManifest();
        /// <summary>
        /// Collects the WebQueryError, WebDownloadError and WebDownloadCancelled flags that the
        /// handlers set; waiters read these after being pulsed.
        /// </summary>
        AppUpdateStateMachine state = new AppUpdateStateMachine();
        /// <summary>
        /// With the interval below, 300 loops of 42 ms come to about 12.6 seconds of polling in
        /// total.
        /// </summary>
        private int TriggerForScannerEntriesInRegistryCount = 300;                  //No. of loops to be seen on the registry
        private int TriggerForScannerEntriesInRegistryInterval = 42;                //Interval delay in ms
        private int firmwareUpdateRetryCount = 2;

        // barcode list parser result
        public List<BarcodeList> BarcodeListObj = new List<BarcodeList>();
        
        // application resources singleton access point
        private ApplicationResource _AppResource = ApplicationResource.GetManager();

        // plugin manager singleton access point
        PluginManager pluginManager = PluginManager.GetPluginManager(String.Concat(Paths.ApplicationData, "\\Plug-ins"), Paths.PluginTemp, Paths.LogPath, IsAppFirstRun(), GetDiscontinuedPlugins);

        private ObservableCollection<ScannerEx> statsViewScanner = new ObservableCollection<ScannerEx>();

        private NGClipBoard ngClipBoard = new NGClipBoard();

        /// <summary>
        /// Private, so instances come only from GetManager. Field initializers run before this
        /// body, so pluginManager already exists when preferences are initialised with it.
        /// </summary>
        private ApplicationManager()
        {
            Resources.InitializePreferences(pluginManager);
        }

        /// <summary>
        /// Returns the ApplicationResource singleton captured at construction.
        /// </summary>
        public ApplicationResource Resources
        {
            get
            {
                return _AppResource;
            }
        }

        /// <summary>
        /// Builds a text block with a header line, one section per non-empty list and a divider,
        /// then writes it to the history file. As a side effect, every plugin it lists is marked
        /// IsAvailable.
        /// </summary>
        public void UpdateCheckForUpdateHistory(WebUpdates webUpdates)
        {
            System.Text.StringBuilder contents = new System.Text.StringBuilder();
            string divider = "--------------------------------------------------------------------------------------------------------------";

            // Corrupted plugins alone do not count here, so a check that only found corrupted
            // plugins writes no history.
            if (webUpdates.ApplicationUpdates.Count == 0 && webUpdates.NewPlugins.Count == 0 && webUpdates.PluginUpdates.Count == 0)
            {
                return;//no web updates were downloaded; hence, don't update history either
            }

            contents.AppendLine();

            // The header is the short product name, then version and build joined by a dot, then
            // the current time formatted in the current culture.
            contents.AppendLine(NGApplicationManager.Properties.NGApplicationManagerRes.K_123Scan2vShort + GetApplicationVersionNumber()
                         + "." + GetApplicationBuildNumber() + " - " + DateTime.Now.ToString(GlobalUtilities.GetCurrentCulture()));

            contents.AppendLine();

            if(webUpdates.ApplicationUpdates.Count > 0)
            {
                // The application update version is taken from the manifest, not from the
                // ApplicationUpdates entries, and is stored back on the WebUpdates object.
                webUpdates.ApplicationUpdateVersion = appUpdateManifest.Version;
                contents.AppendLine("\t"+ NGApplicationManager.Properties.NGApplicationManagerRes.ApplicationUpdate12_Message + webUpdates.ApplicationUpdateVersion + " " + NGApplicationManager.Properties.NGApplicationManagerRes.Downloaded);
                contents.AppendLine();
            }

            //PlugIn Updates
            if (webUpdates.PluginUpdates.Count > 0)
            {
                contents.AppendLine("\t" + NGApplicationManager.Properties.NGApplicationManagerRes.UpdatedPlugIns + " " + webUpdates.PluginUpdates.Count);
                foreach (ScannerPlugInVersion plugin in webUpdates.PluginUpdates)
                {
                    plugin.IsAvailable = true;
                    // One indented line per plugin, giving its full name, firmware and build; the
                    // same line format is used in the new and corrupted sections.
                    contents.AppendLine("\t\t" + plugin.FullName + " " + NGApplicationManager.Properties.NGApplicationManagerRes.Firmware + " " + plugin.Firmware + NGApplicationManager.Properties.NGApplicationManagerRes.Build + " " + plugin.Build.ToString() + "]");
                }
                contents.AppendLine();
            }

            if (webUpdates.NewPlugins.Count > 0)
            {
                contents.AppendLine("\t" + NGApplicationManager.Properties.NGApplicationManagerRes.NewPlugIns + " " + webUpdates.NewPlugins.Count);
                foreach (ScannerPlugInVersion plugin in webUpdates.NewPlugins)
                {
                    plugin.IsAvailable = true;
                    contents.AppendLine("\t\t" + plugin.FullName + " " + NGApplicationManager.Properties.NGApplicationManagerRes.Firmware + " " + plugin.Firmware + NGApplicationManager.Properties.NGApplicationManagerRes.Build + " " + plugin.Build.ToString() + "]");
                }
                contents.AppendLine();
            }

            if (webUpdates.CorruptedPlugins.Count > 0)
            {
                // The count comes from CorruptedPlugins, which
                // modifyWebUpdatesWithCorruptedPlugins sets from corruptedPluginList.
                contents.AppendLine("\t" + NGApplicationManager.Properties.NGApplicationManagerRes.FailedToLoad + " " + webUpdates.CorruptedPlugins.Count);
                foreach (ScannerPlugInVersion plugin in webUpdates.CorruptedPlugins)
                {
                    plugin.IsAvailable = true;
                    contents.AppendLine("\t\t" + plugin.FullName + " " + NGApplicationManager.Properties.NGApplicationManagerRes.Firmware + " " + plugin.Firmware + NGApplicationManager.Properties.NGApplicationManagerRes.Build + " " + plugin.Build.ToString() + "]");
                }
                contents.AppendLine();
            }
            contents.AppendLine(divider);
            // The old file text is appended after the new block, so the newest check always sits
            // at the top. For example, after two checks the file reads: second entry, divider,
            // first entry, divider.
            if (File.Exists(GetUpdateHistoryFilePath()))
            {
                contents.Append(File.ReadAllText(GetUpdateHistoryFilePath()));
            }
            try
            {
                // Any exception from writing is caught and not passed on, so a failed write does
                // not reach the caller.
                File.WriteAllText(GetUpdateHistoryFilePath(), contents.ToString());
            }
            catch (Exception)
            {
            }
        }

        void webServiceManager_WebServiceQueryStartedEvent(object sender, WebServiceQueryStartedEventArgs a)
        {
            // Only a timeout is recorded; every other status leaves the flag unchanged.
            if (a.Status == WebServiceQueryStatus.TimedOut)
                state.WebQueryError = true;
        }

        void webServiceManager_AppUpdateManifestURLAvailableEvent(object sender, URLAvailableEventArgs a)
        {
            lock (appUpdateManifest)
            {
                // A completed query must also carry a non-null URL to count as success; otherwise
                // the URL is emptied and the error flag set.
                if (a.URLAvailableStatus == WebServiceQueryStatus.WebServiceQueryCompleted && a.AvailableURL != null)
                {
                    appUpdateManifestDownloadURL = a.AvailableURL;
                }
                else
                {
                    appUpdateManifestDownloadURL = string.Empty;
                    state.WebQueryError = true;
                }
                // The pulse is sent in both branches, so a waiter wakes either way and must check
                // the URL or WebQueryError.
                Monitor.PulseAll(appUpdateManifest);
            }
        }

        void webServiceManager_AllPluginsListAvailableEvent(object sender, PluginsListAvailableEventArgs a)
        {
            lock (allPlugins)
            {
                // Every status except TimedOut is treated as success, and the received list
                // replaces NewPlugins while the update lists are emptied.
                if (a.uRLAvailableStatus != WebServiceQueryStatus.TimedOut)
                {
                    allPlugins.NewPlugins = a.PluginVersionList;
                    allPlugins.PluginUpdates.Clear();
                    allPlugins.ApplicationUpdates.Clear();
                    allPlugins.CurrentType = GlobalEnumerations.WebUpdateFileTypes.ScannerPlugIn;
                    allPlugins.IsValid = true;
                }
                else
                {
                    state.WebQueryError = true;
                    allPlugins.IsValid = false;
                }
                // Wakes waiters whether or not the list is valid; they must test IsValid.
                Monitor.PulseAll(allPlugins);
            }
        }

        void webServiceManager_PluginListByFamilyAvailableEvent(object sender, PluginsListAvailableEventArgs a)
        {
            // not used at this point
        }

        void webServiceManager_PluginListByModelAvailableEvent(object sender, PluginsListAvailableEventArgs a)
        {
            // not used at this point
        }

        void webServiceManager_PluginListByModelandFirmwareVersionAvailableEvent(object sender, PluginsListAvailableEventArgs a)
        {
            // not used at this point
        }

        void webServiceManager_DownLoadListEvent(object sender, DownLoadListEventArgs a)
        {
            // Stored before the switch, so invalid URLs are recorded for every stage, including
            // DownloadStarted.
            invalidUrls = a.InvalidUrls;
            switch (a.downloadListStatus)
            {
                case DownloadStage.DownloadStarted:
                    NGEvents.GetManager().WebDownloadEventRaiser(new WebDownloadStatusEventArgs(GlobalEnumerations.WebDownloadStates.DownloadStarted));
                    break;
                case DownloadStage.DownloadFailed:
                    NGEvents.GetManager().WebDownloadEventRaiser(new WebDownloadStatusEventArgs(GlobalEnumerations.WebDownloadStates.DownloadFailed));
                    // Failed, completed and cancelled downloads all end by resetting the file
                    // download state after raising their event; a started download does not.
                    this.resetFileDownLoadState();
                    break;
                case DownloadStage.DownloadComplete:
                    NGEvents.GetManager().WebDownloadEventRaiser(new WebDownloadStatusEventArgs(GlobalEnumerations.WebDownloadStates.DownloadComplete));
                    this.resetFileDownLoadState();
                    break;
                case DownloadStage.DownloadCancelled:
                    NGEvents.GetManager().WebDownloadEventRaiser(new WebDownloadStatusEventArgs(GlobalEnumerations.WebDownloadStates.DownloadCancelled));
                    this.resetFileDownLoadState();
                    break;
                default:
                    break;
            }
        }

        void webServiceManager_AppUpdateManifestDownLoadEvent(object sender, DownLoadListEventArgs a)
        {
            lock (appUpdateManifest)
            {
                // Runs under the same lock as the manifest URL handler, so the flags and the URL
                // are never changed at the same time by both.
                switch (a.downloadListStatus)
                {
                    // A start needs no pulse, because waiters only care about the end of the
                    // download.
                    case DownloadStage.DownloadStarted:
                        break;
                    case DownloadStage.DownloadFailed:
                        state.WebDownloadError = true;
                        Monitor.PulseAll(appUpdateManifest);
                        break;
                    case DownloadStage.DownloadComplete:
                        // A completed download sets no flag; waiters tell success apart by the
                        // absence of WebDownloadError and WebDownloadCancelled.
                        Monitor.PulseAll(appUpdateManifest);
                        break;
                    case DownloadStage.DownloadCancelled:
                        state.WebDownloadCancelled = true;
                        Monitor.PulseAll(appUpdateManifest);
                        break;

                    default:
                        break;
                }
            }
        }

        void webServiceManager_DownloadListProgressEvent(object sender, DownloadListProgressEventArgs a)
        {
            // Passes the progress count, item number, time left, completed amount and package size
            // on unchanged.
            NGEvents.GetManager().WebDownloadProgessEventRaiser(new WebDownloadProgressEventArgs(a.downloadListProgressprogressCount, a.downloadListProgressWebItemNumber, a.EstimatedTimeLeft, a.DownloadCompleted, a.PackageSize));
        }

        void webServiceManager_LanguageListAvailableEvent(object sender, LanguageListAvailableEventArgs a)
        {
        }

        void webServiceManager_ErrorEvent(object sender, NGWebServiceManager.ErrorEventArgs a)
        {            
            // Any web service error is reported to listeners as a failed download.
            NGEvents.GetManager().WebDownloadEventRaiser(new WebDownloadStatusEventArgs(GlobalEnumerations.WebDownloadStates.DownloadFailed));
        }

        /// <summary>
        /// Returns the MD5 of the file contents as lowercase hex, two digits per byte. For example,
        /// byte 0x0A becomes "0a" and a 16-byte hash gives 32 characters.
        /// </summary>
        private string GetFileMD5HashHEX(FileInfo file)
        {
            string ret = string.Empty;

            using (FileStream fs = file.OpenRead())
            {
                byte[] hash = System.Security.Cryptography.MD5.Create().ComputeHash(fs);

                for (int i = 0; i < hash.Length; i++)
                    ret += hash[i].ToString("x2");
            }

            return ret;
        }

        /// <summary>
        /// Always reports a range whose start and end are both the IPv4 loopback address,
        /// 127.0.0.1.
        /// </summary>
        public void GetNetworkPreferences(out Boolean IsIPRange, out String IPAddress1, out String IPAddress2)
        {
            IsIPRange = true;
            IPAddress1 = IPAddress.Loopback.ToString();
            IPAddress2 = IPAddress.Loopback.ToString();
        }

        private long GetTotalPlugInsSize(List<ScannerPlugInVersion> plugInList)
        {
            long packageSize = 0;
            foreach (ScannerPlugInVersion v in plugInList)
            {
                // Sizes here are summed in kilobytes, while GetTotalAppUpdatesSize sums bytes, so
                // the two totals can't be added without converting.
                packageSize += v.Size;//size is in kb
            }
            return packageSize;
        }

        private long GetTotalAppUpdatesSize(List<ApplicationUpdate> appUpdatesList)
        {
            long packageSize = 0;
            foreach (ApplicationUpdate v in appUpdatesList)
            {
                packageSize += v.SizeInBytes;
            }
            return packageSize;
        }

        private void modifyWebUpdatesWithCorruptedPlugins(ref WebUpdates webUpdates)
        {
            // Only NewPlugins is filtered; PluginUpdates keeps any corrupted entries.
            // CorruptedPlugins then refers to the same list object as corruptedPluginList.
            if (corruptedPluginList != null)
            {
                //remove corrupted plugins from webUpdates and move them to corrupted list
                webUpdates.NewPlugins.RemoveAll(isCorruptedPlugin);
                webUpdates.CorruptedPlugins = corruptedPluginList;
            }
        }

        //for plugins, url based on which download was done
        private void updateCorruptedPluginListWithInvalidUrls(List<ScannerPlugInVersion> allPluginList)
        {
            // Compares every invalid URL with every plugin's DownloadURL using exact,
            // case-sensitive string equality, and adds each match to corruptedPluginList.
            foreach (string invalidUrl in invalidUrls)
            {
                foreach (ScannerPlugInVersion eachPlugin in allPluginList)
                {
                    if (eachPlugin.DownloadURL == invalidUrl)
                    {
                        corruptedPluginList.Add(eachPlugin);
                    }
                }
            }
        }

        /// <summary>
        /// Predicate for RemoveAll: scans corruptedPluginList linearly and matches with the ==
        /// operator.
        /// </summary>
        private bool isCorruptedPlugin(ScannerPlugInVersion s)
        {
            foreach (ScannerPlugInVersion k in corruptedPluginList)
            {
                if (s == k)
                    return true;
            }
            return false;
        }

        public string GetUpdateHistoryFilePath()
        {
            // The update history file sits in the log folder.
            return Paths.LogPath + @"\UpdateHistory.txt";
        }

        public string GetScannerLoggingPath()
        {
            return Paths.LogPath + @"\Log of attached scanners.csv";
        }

        public SynapseCodec GetSynapseCodec()
        {
            // Returns a new codec built from the metadata file on every call, separate from the
            // synapseCodec field.
            return new SynapseCodec(Paths.ResourceFilePath + @"\Synapse\SynapseBufferMeta.xml");
        }

        /// <summary>
        /// Decodes the buffer with the codec at version "1.0", then walks the decoded keys by
        /// position. Keys are written only to positions that already exist in DefaultCables, with
        /// trailing null padding stripped. For example, keys "A\0\0" and "B" with only position 0
        /// present set DefaultCables[0] to "A" and ignore "B".
        /// </summary>
        public Dictionary<String, List<String>> AddDefaultCables(String buffer, Scanner ScannerObject)
        {
            Dictionary<String, List<String>> ScannerCommands;
            ScannerCommands = GetSynapseCodec().DecodedBufferString(buffer, "1.0");
            int index = 0;
            foreach (String cableIndex in ScannerCommands.Keys)
            {
                if (ScannerObject.DefaultCables.ContainsKey(index))
                    ScannerObject.DefaultCables[index] = cableIndex.Trim('\0'); //strip padding null characters
                index++;
            }
            return ScannerCommands;
        }

        /// <summary>
        /// Returns a space-separated list of at least 80 hex bytes in "0xNN" form.
        /// </summary>
        public String FillBuffer(String buffer)
        {
            String[] bufferParams;
            try
            {
                // Null becomes a single "0x00"; any other input is trimmed and lowercased before
                // it is split.
                buffer = (buffer == null) ? "0x00" : buffer.Trim().ToLower();
                bufferParams = buffer.Split(' ');
                var regex = new Regex(@"^0(x|X)[a-fA-F0-9]{2}$");
                // Splitting on single spaces makes a double space produce an empty token, which
                // fails the pattern, so the whole buffer is replaced by "0x00".
                if (bufferParams.Select(hex => regex.IsMatch(hex))                          // check if each subtring is in valid hex format
                        .Any(match => match == false))//if atleast one of them is not then fill it with 0x00
                {
                    buffer = "0x00";
                    bufferParams = new string[] { buffer };
                }
            }
            catch
            {
                buffer = "0x00";
                bufferParams = new String[] { "0x00" };
            }
            // Pads up to 80 tokens and leaves longer buffers as they are. For example, "0x1A 0x2b"
            // becomes "0x1a 0x2b" followed by 78 " 0x00" entries.
            if (bufferParams.Length < 80)
            {
                int diff = (80 - bufferParams.Length);
                for (int counter = 0; counter < diff; counter++)
                {
                    buffer += " 0x00";
                }
            }
            return buffer;
        }

        // plugin manager accessors
        static public List<String> GetDiscontinuedPlugins
        {
            get
            {
                if (_discontinuedPlugins == null)
                {
                    _discontinuedPlugins = new List<String>();
                }
                string discontinued = (ApplicationResource.GetManager().GetSettingNode("/appconfig/settings/plugins/discontinued"));
                if (String.IsNullOrEmpty(discontinued))
                {
                    return _discontinuedPlugins;
                }
                else if (discontinued.Contains(","))
                {
                    _discontinuedPlugins = discontinued.Split(',').Select(o => o.Trim()).ToList();
                }
                else
                {
                    _discontinuedPlugins = new List<String> { discontinued.Trim() };
                }
                return _discontinuedPlugins;
            }
        }
        public Dictionary<int, FileItem> GetRecentFileList()
        {
            return _AppResource.GetRecentFileList();
        }

        public void DeleteFromRecentFileList(NGSolutionGlobals.FileItem fileItem)
        {
            _AppResource.DeleteFromRecentFileList(fileItem);
        }

        /// <summary>
        /// Parsed like GetDiscontinuedPlugins, but each entry becomes a Version. A malformed entry
        /// makes the Version constructor throw, and that exception leaves the getter.
        /// </summary>
        static public List<Version> GetCompatiblePluginVersions
        {
            get
            {
                if (_compatiblePluginVersions == null)
                {
                    _compatiblePluginVersions = new List<Version>();
                }
                string version = (ApplicationResource.GetManager().GetSettingNode("/appconfig/settings/plugins/compatible-versions"));
                if (String.IsNullOrEmpty(version))
                {
                    return _compatiblePluginVersions;
                }
                else if (version.Contains(","))
                {
                    _compatiblePluginVersions = version.Split(',').ToList().Select(o => new Version(o)).ToList();
                }
                else
                {
                    _compatiblePluginVersions = new List<Version> { new Version(version.Trim()) };
                }
                return _compatiblePluginVersions;
            }
        }
        public Version GetDefaultConfigFileVersion
        {
            get
            {
                return _defaultConfigVersion;
            }
        }
        public List<Version> GetCompatibleConfigVersions
        {
            get
            {
                return _compatibleConfigVersions;
            }
        }
        public Version GetSpecialConfigFileVersion
        {
            get
            {
                return _specialConfigVersion;
            }
        }
        public List<String> GetSpecilaConfigScannerModels
        {
            get
            {
                return _specilConfigScannerModels;
            }
        }

        // application manager accessor
        static public ApplicationManager GetManager()
        {
            if (_AppManager == null)
            {
                _AppManager = new ApplicationManager();
            }
            return _AppManager;
        }

        public bool RestartOnApplicationExit
        {
            get
            {
                return _restartOnApplicationExit;
            }
            set
            {
                _restartOnApplicationExit = value;
            }
        }
    }
}
