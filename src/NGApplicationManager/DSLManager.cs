/*
 * Keeps a single shared registry of connected scanners and scales, keyed by scanner id, along with
 * online and offline tree collections. It uses that registry to refresh configuration names,
 * decide whether scanners share one plugin's model list, build inventory and activity reports, and
 * check a selection of scanners before a firmware or configuration download job is created. Job
 * creation goes through checkScannerListAndCreateJob, which holds lockObj while it checks the
 * selection. It then hands off to checkForFWDownload or checkForConfigDownload and keeps any job
 * without an error in swapJob. Init must run before CancelFirmwareUpdate, because cancellation
 * goes through the rsmControl that Init stores.
 */
using System;
using System.Collections.Generic;
using NGScannerCommunication;
using NGSolutionGlobals;
using static NGSolutionGlobals.GlobalEnumerations;
using System.Collections.ObjectModel;
using NGApplicationManager.Properties;
using System.IO;
using System.Diagnostics;
using NGSynapseCodec;
using System.Linq;
using NGMDFCodec;
using System.Timers;
using NGStatistics;
using System.Threading;

namespace NGApplicationManager
{
    #region DSL Manager
    public partial class DSLManager
    {
        #region Private Members

        /// <summary>
        /// Registry path for logging settings: the vendor's registry key text followed by a "DSL"
        /// subkey.
        /// </summary>
        private readonly string LOGING_REGISTRY_KEY = NGSolutionGlobals.VendorData.Instance.GetVendorText(VendorTextKey.NG_REGISTRY_KEY) + "\\" + "DSL";

        private ObservableCollection<CascadedModel> onlineScannerTree = new ObservableCollection<CascadedModel>();

        private ObservableCollection<OfflineCascadedModel> offlineScannerTree = new ObservableCollection<OfflineCascadedModel>();

        /// <summary>
        /// Connected scanners keyed by scanner Id; parent/child lookups below go through
        /// ParentScannerID against these same keys.
        /// </summary>
        private Dictionary<int, ScannerEx> scannerDictionary = new Dictionary<int, ScannerEx>();

        private Dictionary<int, RSMScale> scaleDictionary = new Dictionary<int, RSMScale>();

        /// <summary>
        /// Guards scannerDictionary in RefreshScanner and checkScannerListAndCreateJob; the other
        /// readers in this class do not take it.
        /// </summary>
        private object lockObj = new object();

        TraceSource logger = new TraceSource("ApplicationManager.DSL");

        ApplicationManager AppManager = ApplicationManager.GetManager();

        private Dictionary<int, ScannerTimer> scannerTimers = new Dictionary<int, ScannerTimer>();

        /// <summary>
        /// Starts at -1 together with pairingScnrParentID.
        /// </summary>
        private int pairingScnrID = -1;

        private int pairingScnrParentID = -1;

        /// <summary>
        /// Interval of 2000 ms; the timer is only constructed here.
        /// </summary>
        System.Timers.Timer pairingTimer = new System.Timers.Timer(2000);

        private List<MassUpgradeActivityData> massUpdateSessionInfo = new List<MassUpgradeActivityData>();

        private String massUpgradeSessionID = String.Empty;

        /// <summary>
        /// Jobs keyed by job ID; CancelFirmwareUpdate acts only when a scanner's DSLJobID is
        /// present here.
        /// </summary>
        private Dictionary<long, DSLScannerJob> jobList = new Dictionary<long, DSLScannerJob>();

        #endregion

        #region Methods - Private

        /// <summary>
        /// Private so that the Instance property is the only way to obtain a DSLManager.
        /// </summary>
        private DSLManager()
        {

        }

        /// <summary>
        /// Accepts any object so it can be passed as a callback state; anything that is not an
        /// RSMScanner, or whose Id is no longer registered, is ignored.
        /// </summary>
        private void RefreshScanner(Object scannerObject)
        {
            if (scannerObject == null || !(scannerObject is RSMScanner))
            {
                return;
            }

            RSMScanner activeScanner = scannerObject as RSMScanner;
            ScannerEx localOriginalScan = null;
            RSMScanner newTemp = null;
            lock (lockObj)
            {
                if (!scannerDictionary.ContainsKey(activeScanner.Id))
                {
                    return;
                }

                // The lookup and Clone happen under lockObj, but RefreshConfigName runs on the
                // clone outside the lock, so a slow device query does not block other users of the
                // dictionary.
                localOriginalScan = scannerDictionary[activeScanner.Id];

                newTemp = localOriginalScan.Scanner.Clone();
            }

            // On success, the refreshed name, firmware, plugin and RSM2 flag are copied back onto
            // the registered entry, and the attached scale, if any, gets the same configuration
            // name.
            if (ApplicationManager.GetManager().RefreshConfigName(ref newTemp) == RSMStatus.SUCCESS)
            {
                localOriginalScan.Scanner.ConfigName = newTemp.ConfigName;
                localOriginalScan.Firmware = newTemp.Firmware;
                localOriginalScan.Plugin = newTemp.PlugIn;
                localOriginalScan.Scanner.IsRSM2 = newTemp.IsRSM2;
                localOriginalScan.ConfigurationName = newTemp.ConfigName;

                if (localOriginalScan.Scanner.Scale != null)
                {
                    localOriginalScan.Scanner.Scale.ConfigurationName = localOriginalScan.ConfigurationName;
                }
            }
            else
            {
                // On failure, the current name is marked stale by appending " *", for example
                // "Retail" becomes "Retail *". The EndsWith check stops a second failure from
                // producing "Retail * *". A blank or whitespace-only name is left unmarked.
                if (localOriginalScan.Scanner.ConfigName.Trim().Length > 0 && !localOriginalScan.Scanner.ConfigName.EndsWith(" *"))
                {
                    localOriginalScan.Scanner.ConfigName = localOriginalScan.Scanner.ConfigName + " *";
                    localOriginalScan.ConfigurationName = localOriginalScan.ConfigurationName + " *";
                    if (localOriginalScan.Scanner.Scale != null)
                    {
                        localOriginalScan.Scanner.Scale.ConfigurationName = localOriginalScan.ConfigurationName;
                    }
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Sets IsAllSimilar: false for no scanners and true for one. Otherwise, the first scanner
        /// whose plugin is available becomes the reference, and every registered model (trimmed)
        /// must appear in that plugin's Models. Example: the reference plugin lists "A","B" and the
        /// models are "A" and "B " gives true; adding a "C" gives false. If no plugin is available,
        /// the result is false.
        /// </summary>
        public void CheckforSimilarScanners()
        {
            if (this.scannerDictionary.Count == 0)
            {
                this.IsAllSimilar = false;
                return;
            }
            else if (this.scannerDictionary.Count == 1)
            {
                this.IsAllSimilar = true;
                return;
            }

            foreach (KeyValuePair<int, ScannerEx> scannerEx in this.scannerDictionary)
            {
                if (scannerEx.Value.Scanner.PlugIn.IsAvailable)
                {

                    foreach (KeyValuePair<int, ScannerEx> scanner in this.scannerDictionary)
                    {
                        if (!scannerEx.Value.Scanner.PlugIn.Models.Contains(scanner.Value.Model.Trim()))
                        {
                            this.IsAllSimilar = false;
                            return;
                        }
                    }
                    this.IsAllSimilar = true;
                    return;
                }
            }
            this.IsAllSimilar = false;
        }

        /// <summary>
        /// Same rule as the overload above, applied to a caller-supplied list instead of the
        /// registry.
        /// </summary>
        public void CheckforSimilarScanners(ObservableCollection<ScannerEx> ScannerList)
        {
            if (ScannerList.Count == 0)
            {
                this.IsAllSimilar = false;
                return;
            }
            else if (ScannerList.Count == 1)
            {
                this.IsAllSimilar = true;
                return;
            }

            foreach (ScannerEx scannerEx in ScannerList)
            {
                if (scannerEx.Scanner.PlugIn.IsAvailable)
                {

                    foreach (ScannerEx scanner in ScannerList)
                    {
                        if (!scannerEx.Scanner.PlugIn.Models.Contains(scanner.Model.Trim()))
                        {
                            this.IsAllSimilar = false;
                            return;
                        }
                    }
                    this.IsAllSimilar = true;
                    return;
                }
            }
            this.IsAllSimilar = false;
        }

        #region Reporting

        /// <summary>
        /// Stamps the end time with the current clock and stores ErrorCount as text on the shared
        /// ActivityData object, then returns that object itself.
        /// </summary>
        public ReportConfigData GetActivityData()
        {
            ActivityData.SessionEndDate = DateTime.Now;
            ActivityData.Errors = ErrorCount.ToString();
            return ActivityData;
        }

        /// <summary>
        /// Builds a report of connected scanners. Status and timestamp are set on the object
        /// returned by Clone, not on the registered scanner. The timestamp pattern gives day,
        /// abbreviated month name, four-digit year and 24-hour time.
        /// </summary>
        public ReportConfigData GetOnlineInventoryData()
        {
            ReportConfigData inventoryData = new ReportConfigData();
            // ToList takes a snapshot of the values before enumerating.
            foreach (ScannerEx scanner in scannerDictionary.Values.ToList<ScannerEx>())
            {
                RSMScanner cloneClone = scanner.Scanner.Clone();

                cloneClone.TimeStamp = scanner.TimeStamp.ToString("dd/MMM/yyyy HH:mm");
                cloneClone.Status = NGApplicationManagerRes.Connected;
                inventoryData.ReportScanItem.Add(cloneClone);
            }
            inventoryData.ScannerTotal = inventoryData.ReportScanItem.Count;
            return inventoryData;
        }

        /// <summary>
        /// Same report built from the offline tree. Each entry's Item is treated as a ScannerEx,
        /// and the status is the literal "Disconnected" rather than a resource string.
        /// </summary>
        public ReportConfigData GetOfflineInventoryData()
        {
            ReportConfigData inventoryData = new ReportConfigData();
            foreach (OfflineCascadedModel item in OfflineScannerTree.ToList<OfflineCascadedModel>())
            {
                RSMScanner cloneClone = (item.Item as ScannerEx).Scanner.Clone();

                cloneClone.TimeStamp = (item.Item as ScannerEx).TimeStamp.ToString("dd/MMM/yyyy HH:mm");
                cloneClone.Status = "Disconnected";
                inventoryData.ReportScanItem.Add(cloneClone);
            }
            inventoryData.ScannerTotal = inventoryData.ReportScanItem.Count;
            return inventoryData;
        }

        /// <summary>
        /// Combines the connected and offline reports in that order; ScannerTotal is the sum of
        /// both loops' items.
        /// </summary>
        public ReportConfigData GetAllInventoryData()
        {
            ReportConfigData inventoryData = new ReportConfigData();
            foreach (ScannerEx scanner in scannerDictionary.Values.ToList<ScannerEx>())
            {
                RSMScanner cloneClone = scanner.Scanner.Clone();

                cloneClone.TimeStamp = scanner.TimeStamp.ToString("dd/MMM/yyyy HH:mm");
                cloneClone.Status = NGApplicationManagerRes.Connected;
                inventoryData.ReportScanItem.Add(cloneClone);
            }
            foreach (OfflineCascadedModel item in OfflineScannerTree.ToList<OfflineCascadedModel>())
            {
                RSMScanner cloneClone = (item.Item as ScannerEx).Scanner.Clone();

                cloneClone.TimeStamp = (item.Item as ScannerEx).TimeStamp.ToString("dd/MMM/yyyy HH:mm");
                cloneClone.Status = "Disconnected";
                inventoryData.ReportScanItem.Add(cloneClone);
            }
            inventoryData.ScannerTotal = inventoryData.ReportScanItem.Count;
            return inventoryData;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Must be called before any method that uses rsmControl; it also sets up logging.
        /// </summary>
        public void Init(RSMControl RSMControlObject)
        {
            rsmControl = RSMControlObject;
            setupLogging();
        }

        /// <summary>
        /// Double-checked creation under syncRoot: the outer null test skips the lock once the
        /// instance exists, and the inner test stops two racing threads from each constructing one.
        /// </summary>
        public static DSLManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new DSLManager();
                    }
                }
                return instance;
            }
        }

        public void RefreshOnlineScannerListAsync()
        {
            RefreshOnlineScannerListAsync(false);
        }

        /// <summary>
        /// With CleanRefresh set, the registry, scale map and online tree are emptied before the
        /// request is sent. The call only starts an asynchronous local-scanner query, tagged with a
        /// fresh Guid each time. Any exception is logged and not rethrown.
        /// </summary>
        public void RefreshOnlineScannerListAsync(Boolean CleanRefresh)
        {
            try
            {
                if (CleanRefresh)
                    cleanScannerTree();
                ApplicationManager.GetManager().RSMControl.GetLocalScannersAsync(Guid.NewGuid());
            }
            catch (Exception ex)
            {
                log("Refresh Error: ", ex, TraceEventType.Error);
            }
        }

        private void cleanScannerTree()
        {
            scaleDictionary.Clear();
            scannerDictionary.Clear();
            onlineScannerTree.Clear();
            // Set after the clears, so the published count becomes 0.
            OnlineScannerCount = scannerDictionary.Count;
        }

        /// <summary>
        /// Looks up the registered node by ID, because the caller's object may be a different
        /// instance. Nothing happens unless that node is registered and its DSLJobID is a known
        /// job. The status is changed to cancelling before CancelAsync is sent with the node's own
        /// UserState.
        /// </summary>
        public void CancelFirmwareUpdate(ScannerEx scanner)
        {
            ScannerEx originalNode = null;
            if (scannerDictionary.TryGetValue(scanner.ID, out originalNode)
                && jobList.ContainsKey(originalNode.DSLJobID))
            {
                originalNode.IsCancelFWClicked = true;
                originalNode.ScannerStatus = GlobalEnumerations.ScannerActivities.DOWNLOADFIRMWARECANCELLING;
                rsmControl.CancelAsync(originalNode.UserState);
            }
        }
        #endregion

        #region Plugin/FW Download

        public DSLScannerJob CheckScannerListAndCreateJobForConfigLoad(ObservableCollection<ScannerEx> scanners, String Filename)
        {
            return checkScannerListAndCreateJob(scanners, Filename);
        }

        public DSLScannerJob CheckScannerListAndCreateJobForFWDownload(ObservableCollection<ScannerEx> scanners)
        {
            return checkScannerListAndCreateJob(scanners, null);
        }

        /// <summary>
        /// A null or empty filename means a firmware download; any other value means a
        /// configuration load from that file.
        /// </summary>
        private DSLScannerJob checkScannerListAndCreateJob(ObservableCollection<ScannerEx> scanners, String filename)
        {
            bool isFWdownload = false;
            if (String.IsNullOrEmpty(filename))
                isFWdownload = true;

            DSLScannerJob job = new DSLScannerJob(DSLScannerJobErrorTypes.NoError);

            job.TargetScannerList = scanners.ToList<ScannerEx>();
            // An empty selection is rejected before the lock is taken.
            if (job.TargetScannerList.Count == 0)
            {
                job.ErrorType = DSLScannerJobErrorTypes.ScannersCannotBeConfigured;
                job.IsError = true;
                return job;
            }

            lock (lockObj)
            {
                // The first scanner that fails a check ends the scan with that error. A scanner
                // whose parent is not registered is checked itself against the data and statistics
                // view selections; otherwise its root scanner is checked. Busy state is checked on
                // both the scanner and its root, and the lock flag on the scanner.
                foreach (ScannerEx scanner in job.TargetScannerList)
                {
                    if (!scannerDictionary.ContainsKey(scanner.ParentScannerID))
                    {
                        if (ApplicationManager.GetManager().IsSelectedInDataView(scanner) || ApplicationManager.GetManager().IsSelectedInStatsView(scanner))
                        {
                            job.ErrorType = DSLScannerJobErrorTypes.ScannerAlreadyLoading;
                            job.IsError = true;
                            return job;
                        }
                    }
                    if (scannerDictionary.ContainsKey(scanner.ParentScannerID))
                    {
                        if (ApplicationManager.GetManager().IsSelectedInDataView(GetRootScanner(scanner)) || ApplicationManager.GetManager().IsSelectedInStatsView(GetRootScanner(scanner)))
                        {
                            job.ErrorType = DSLScannerJobErrorTypes.ScannerAlreadyLoading;
                            job.IsError = true;
                            return job;
                        }
                    }
                    if (scanner.IsBusy || GetRootScanner(scanner).IsBusy || scanner.IsLock)
                    {
                        job.ErrorType = DSLScannerJobErrorTypes.ScannersBusy;
                        job.IsError = true;
                        return job;
                    }

                }

                // The job built above is replaced by the one the chosen check returns, so only the
                // returned job's fields reach the caller.
                if (isFWdownload)
                {
                    job = checkForFWDownload(scanners);
                }
                else
                {
                    job = checkForConfigDownload(scanners, filename, false);
                }

                // Only a job without an error is kept in swapJob; a failed check leaves the
                // previous swapJob in place.
                if (!job.IsError)
                {
                    swapJob = job;
                }
                return job;
            }
        }
        #endregion

        #region Config Download / Hotswap

        /// <summary>
        /// Chooses which scanner object a configuration read should target, based on the Bluetooth
        /// role, and then checks the plugin.
        /// </summary>
        public DSLScannerJob GetConfiguration(RSMScanner Scanner)
        {
            DSLScannerJob job = new DSLScannerJob(DSLScannerJobErrorTypes.NoError);
            job.RSMScannerObject = Scanner;

            if (Scanner.BluetoothState == BluetoothState.HOST)
            {
                // For a HOST, all registered scanners sharing its ParentScannerID must fit one
                // plugin. The registered parent then becomes the secondary scanner; a missing
                // parent gives ScannerFormatNotValid.
                List<ScannerEx> scanners = scannerDictionary.Values.Where(s => s.ParentScannerID == Scanner.ParentScannerID).ToList<ScannerEx>();

                if (CheckforSimilarity(scanners))
                {
                    if (scannerDictionary.ContainsKey(Scanner.ParentScannerID))
                    {
                        job.RSMScannerObject.SecondaryScanner = scannerDictionary[Scanner.ParentScannerID].Scanner;

                    }
                    else
                    {
                        job.ErrorType = DSLScannerJobErrorTypes.ScannerFormatNotValid;
                        job.IsError = true;
                        return job;
                    }
                }
                else
                {
                    job.ErrorType = DSLScannerJobErrorTypes.DifferentPluginsRequired;
                    job.IsError = true;
                    return job;
                }

            }
            else if (Scanner.BluetoothState == BluetoothState.CHILD)
            {
                // For a CHILD, the count is of registered entries whose parent is this scanner.
                // Zero gives ScannerAlreadyRemoved. Two or more gives BTDisableAndConfig when they
                // share a plugin and BTMultipleScanners otherwise.
                if (scannerDictionary.Count(s => s.Value.ParentScannerID == Scanner.Id) == 0)
                {
                    job.ErrorType = DSLScannerJobErrorTypes.ScannerAlreadyRemoved;
                    job.IsError = true;
                    return job;
                }
                else if (scannerDictionary.Count(s => s.Value.ParentScannerID == Scanner.Id) > 1)
                {
                    List<ScannerEx> scanners = scannerDictionary.Values.Where(s => s.ParentScannerID == Scanner.Id).ToList<ScannerEx>();

                    if (CheckforSimilarity(scanners))
                    {
                        job.ErrorType = DSLScannerJobErrorTypes.BTDisableAndConfig;
                        job.IsError = true;
                        return job;
                    }
                    else
                    {
                        job.ErrorType = DSLScannerJobErrorTypes.BTMultipleScanners;
                        job.IsError = true;
                        return job;
                    }
                }

                // Exactly one entry here: the job targets that entry's scanner, with the CHILD
                // recorded as its secondary scanner.
                job.RSMScannerObject = scannerDictionary.Values.First(s => s.ParentScannerID == Scanner.Id).Scanner;
                job.RSMScannerObject.SecondaryScanner = Scanner;
            }

            // With no usable plugin, InstallPlugin is returned with IsError false when a newer
            // plugin is available, so it acts as a prompt rather than a failure. Only when neither
            // plugin is available does the job fail with PluginNotAvailable.
            if (!job.RSMScannerObject.PlugIn.IsAvailable)
            {
                if (job.RSMScannerObject.LatestPlugIn.IsAvailable)
                {
                    job.ErrorType = DSLScannerJobErrorTypes.InstallPlugin;
                    job.IsError = false;
                    return job;
                }
                job.IsError = true;
                job.ErrorType = DSLScannerJobErrorTypes.PluginNotAvailable;
                return job;
            }
            job.IsError = false;
            job.ErrorType = DSLScannerJobErrorTypes.NoError;
            return job;

        }

        /// <summary>
        /// Compares every ordered pair, including a scanner with itself. A scanner whose plugin has
        /// a null or empty Models list places no constraint. An empty list gives true. Any
        /// exception during the checks gives false.
        /// </summary>
        private bool CheckforSimilarity(List<ScannerEx> scanners)
        {
            try
            {
                foreach (ScannerEx scannerEx in scanners)
                {
                    foreach (ScannerEx scanner in scanners)
                    {
                        if (scannerEx.Scanner.PlugIn.Models != null &&
                            scannerEx.Scanner.PlugIn.Models.Count > 0 &&
                            !scannerEx.Scanner.PlugIn.Models.Contains(scanner.Model.Trim()))
                            return false;
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Checks run in order, and the first failure returns: file exists, file passes IsValidFile
        /// for CONF, the file loads into a Scanner object, that object's state is not
        /// invalid-plugin or invalid-parameters, then per-target compatibility.
        /// </summary>
        private DSLScannerJob checkForConfigDownload(ObservableCollection<ScannerEx> scanners, String filename, Boolean hotswapMode)
        {
            DSLScannerJob job = new DSLScannerJob(DSLScannerJobErrorTypes.NoError);

            job.TargetScannerList = scanners.ToList<ScannerEx>();

            if (!File.Exists(filename))
            {
                job.IsError = true;
                job.ErrorType = DSLScannerJobErrorTypes.ConfigFileNotFound;
                return job;
            }

            // Any result other than SUCCESS is reported as ConfigFilePasswordProtected.
            if (AppManager.IsValidFile(filename, FileTypes.CONF) != GlobalEnumerations.IOReturnCodes.SUCCESS)
            {
                job.IsError = true;
                job.ErrorType = DSLScannerJobErrorTypes.ConfigFilePasswordProtected;
                return job;
            }

            Scanner scannerObj = AppManager.GetScanner(filename, true, true);

            if (scannerObj == null)
            {
                job.IsError = true;
                job.ErrorType = DSLScannerJobErrorTypes.ScannerFormatNotValid;
                return job;
            }

            if (scannerObj.State == ScannerObjectStates.SCANNERSTATE_INVALID_PLUGIN)
            {
                job.IsError = true;
                job.ErrorType = DSLScannerJobErrorTypes.ConfigFileInvalidMDF;
                return job;
            }

            if (scannerObj.State == ScannerObjectStates.SCANNERSTATE_INVALID_PARAMETERS)
            {
                job.IsError = true;
                job.ErrorType = DSLScannerJobErrorTypes.FailedToReadParameters;
                return job;
            }

            foreach (ScannerEx scanner in job.TargetScannerList)
            {
                if (AppManager.RSMScannerCompatibility(scanner.Scanner, scannerObj) == ConfigurationCompatibilities.Incompatible)
                {
                    job.IsError = true;
                    job.ErrorType = DSLScannerJobErrorTypes.ScannersIncomaptible;
                    return job;
                }
                // For targets that are similar but need an update, the firmware is compared only
                // when the file supports MDF and IsMulticodeProgrammed is true. A Harmful
                // comparison rejects the job as a downgrade.
                if (AppManager.RSMScannerCompatibility(scanner.Scanner, scannerObj) == ConfigurationCompatibilities.SimilarButNeedsUpdate)
                {
                    if (scannerObj.IsMDFSupported)
                    {
                        if (IsMulticodeProgrammed(scannerObj))
                        {
                            FirmwareCompareReturnCodes fwCompare;
                            // When the file has a plugin state other than NONE and its
                            // incompatible-MDF data holds a Firmware entry, that entry is the
                            // comparison target. Otherwise the firmware of the file's plugin is
                            // used.
                            if (scannerObj.PluginState != PluginStates.NONE)
                            {
                                Dictionary<NGSolutionGlobals.GlobalEnumerations.IncompatibleMDFInfo, string> incompatibleMDFData = ApplicationManager.GetManager().GetIncompatibleMDFData(filename);
                                if (incompatibleMDFData.ContainsKey(NGSolutionGlobals.GlobalEnumerations.IncompatibleMDFInfo.Firmware))
                                {
                                    fwCompare = AppManager.CompareFirmware(scanner.Scanner.Firmware, incompatibleMDFData[GlobalEnumerations.IncompatibleMDFInfo.Firmware]);
                                }
                                else
                                {
                                    fwCompare = AppManager.CompareFirmware(scanner.Scanner.Firmware, scannerObj.Plugin.Firmware);
                                }
                            }
                            else
                            {
                                fwCompare = AppManager.CompareFirmware(scanner.Scanner.Firmware, scannerObj.Plugin.Firmware);
                            }
                            if (fwCompare == FirmwareCompareReturnCodes.Harmful)
                            {
                                job.IsError = true;
                                job.ErrorType = DSLScannerJobErrorTypes.ScannersIncomaptibleDowngrade;
                                return job;
                            }
                        }
                    }
                }
            }

            // Targets are split by Bluetooth role. The cradle checks below run only outside
            // hotswap mode, and this class's only caller passes false.
            List<ScannerEx> btScanners = job.TargetScannerList.Where(s => s.Scanner.BluetoothState == BluetoothState.CHILD).ToList<ScannerEx>();
            List<ScannerEx> btHScanners = job.TargetScannerList.Where(s => s.Scanner.BluetoothState == BluetoothState.HOST).ToList<ScannerEx>();

            if (!hotswapMode)
            {
                if ((btScanners.Count > 0) || (btHScanners.Count > 0))
                {
                    foreach (ScannerEx btScanner in btScanners)
                    {
                        List<ScannerEx> scannersInCradle = GetChildScanners(btScanner);

                        // A CHILD target whose GetChildScanners result is empty gives RefreshTree.
                        if (scannersInCradle.Count == 0)
                        {
                            job.IsError = true;
                            job.ErrorType = DSLScannerJobErrorTypes.RefreshTree;
                            return job;
                        }

                        int compatibleScannerCount = scannersInCradle.Count(s => AppManager.RSMScannerCompatibility(s.Scanner, scannerObj) != ConfigurationCompatibilities.Incompatible);

                        // Example: a cradle with 3 scanners of which 2 are compatible gives
                        // SomeBTScannersNotOfOneModel. A cradle with 1 incompatible scanner, or 3
                        // scanners with none compatible, gives ScannersIncomaptible.
                        if (compatibleScannerCount < scannersInCradle.Count)
                        {
                            if (scannersInCradle.Count > 1 && compatibleScannerCount > 0)
                            {
                                job.ErrorType = DSLScannerJobErrorTypes.SomeBTScannersNotOfOneModel;
                            }
                            else
                            {
                                job.ErrorType = DSLScannerJobErrorTypes.ScannersIncomaptible;
                            }
                            job.IsError = true;
                            return job;
                        }
                    }

                    // For a HOST target with a registered parent that has several children, each
                    // child not itself in the selection must pass the same compatibility and
                    // firmware checks. The parent is then added to PartialSelectedCradles and
                    // SomeBTScannersSelected is set.
                    foreach (ScannerEx btHScanner in btHScanners)
                    {
                        if (scannerDictionary.ContainsKey(btHScanner.ParentScannerID))
                        {
                            List<ScannerEx> scannersInCradle = GetChildScanners(scannerDictionary[btHScanner.ParentScannerID]);
                            if (scannersInCradle.Count > 1)
                            {
                                foreach (var sc in scannersInCradle)
                                {
                                    if (!btHScanners.Contains(sc))
                                    {
                                        if (AppManager.RSMScannerCompatibility(sc.Scanner, scannerObj) == ConfigurationCompatibilities.Incompatible)
                                        {
                                            job.IsError = true;
                                            job.ErrorType = DSLScannerJobErrorTypes.SomeBTScannersNotOfOneModel;
                                            return job;
                                        }

                                        if (AppManager.RSMScannerCompatibility(sc.Scanner, scannerObj) == ConfigurationCompatibilities.SimilarButNeedsUpdate)
                                        {
                                            if (scannerObj.IsMDFSupported)
                                            {
                                                if (IsMulticodeProgrammed(scannerObj))
                                                {
                                                    FirmwareCompareReturnCodes fwCompare;
                                                    if (scannerObj.PluginState != PluginStates.NONE)
                                                    {
                                                        Dictionary<NGSolutionGlobals.GlobalEnumerations.IncompatibleMDFInfo, string> incompatibleMDFData = ApplicationManager.GetManager().GetIncompatibleMDFData(filename);
                                                        if (incompatibleMDFData.ContainsKey(NGSolutionGlobals.GlobalEnumerations.IncompatibleMDFInfo.Firmware))
                                                        {
                                                            fwCompare = AppManager.CompareFirmware(sc.Scanner.Firmware, incompatibleMDFData[GlobalEnumerations.IncompatibleMDFInfo.Firmware]);
                                                        }
                                                        else
                                                        {
                                                            fwCompare = AppManager.CompareFirmware(sc.Scanner.Firmware, scannerObj.Plugin.Firmware);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        fwCompare = AppManager.CompareFirmware(sc.Scanner.Firmware, scannerObj.Plugin.Firmware);
                                                    }
                                                    if (fwCompare == FirmwareCompareReturnCodes.Harmful)
                                                    {
                                                        job.IsError = true;
                                                        job.ErrorType = DSLScannerJobErrorTypes.ScannersIncomaptibleDowngrade;
                                                        return job;
                                                    }
                                                }
                                            }
                                        }

                                        job.SomeBTScannersSelected = true;
                                        job.PartialSelectedCradles.Add(scannerDictionary[btHScanner.ParentScannerID]);
                                    }
                                }
                            }
                            // When the parent has exactly one child, the parent is put at the
                            // front of the target list so it is configured along with that child.
                            if (scannersInCradle.Count == 1)
                            {
                                job.TargetScannerList.Insert(0, scannerDictionary[btHScanner.ParentScannerID]);
                            }
                        }
                    }
                }
            }

            // Every target, including any inserted parent, is stamped with this job's ID and has
            // its tree entry locked. This happens before the partial-selection result below, so
            // those scanners stay locked even when that result is returned.
            foreach (ScannerEx scanner in job.TargetScannerList)
            {
                scanner.DSLJobID = job.ID;
                lockScannerTreeForScanner(scanner.Scanner);
            }
            job.IsError = false;
            job.ErrorType = DSLScannerJobErrorTypes.NoError;
            // A partial cradle selection is returned as IsError true with
            // SomeBTScannersNotSelectedButTobeConfigured, yet ScannerObject, ConfigFilename and
            // IsMultipleScanners are still filled in below.
            if (job.SomeBTScannersSelected)
            {
                job.ErrorType = DSLScannerJobErrorTypes.SomeBTScannersNotSelectedButTobeConfigured;
                job.IsError = true;
            }
            job.ScannerObject = scannerObj;
            job.ConfigFilename = filename;
            // Counted after any parent insertion, so one selected HOST plus its inserted parent
            // counts as multiple.
            job.IsMultipleScanners = (job.TargetScannerList.Count > 1);
            return job;
        }

        /// <summary>
        /// A parameter keyed "834" whose current value begins with "0x00 " counts as not
        /// programmed, and any other value counts as programmed. A null object or a missing key
        /// gives false.
        /// </summary>
        private bool IsMulticodeProgrammed(Scanner scnObj)
        {
            if (scnObj != null && scnObj.RawParameterDictionary.ContainsKey("834"))
            {
                if (scnObj.RawParameterDictionary["834"].CurrentValue.Value.StartsWith("0x00 "))
                {
                    return false;
                }
                return true;
            }
            return false;
        }
        #endregion

        #endregion
    }
    #endregion
}
