/*
 * Keeps the set of connected scanners and the trees that are shown of them. Each discovery event
 * from the driver updates scannerDictionary, keyed by scanner ID, under lockObj. Scanners that
 * dropped out move to the offline tree, new ones are added, and the online tree is rebuilt from
 * scratch with cordless scanners nested under their cradles. Jobs lock a scanner's whole tree, and
 * IsBusy reads those locks. Firmware download jobs are checked and registered in jobList, a swap
 * job takes back its scanners when they reconnect, and a registry value switches on tracing to a
 * log file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using NGScannerCommunication;
using NGSolutionGlobals;

namespace NGApplicationManager
{
    public partial class DSLManager
    {
        #region Private Members

        /// <summary>
        /// The field is volatile, so a write to the shared instance is seen by other threads
        /// without taking syncRoot.
        /// </summary>
        private static volatile DSLManager instance;

        private static object syncRoot = new object();

        private RSMControl control;

        /// <summary>
        /// This is the job whose scanners, when they reconnect after dropping out, are checked
        /// against its configuration file and put back in its target list.
        /// </summary>
        private DSLScannerJob swapJob;

        #endregion

        #region Properties

        public bool IsAllSimilar { get; set; }

        /// <summary>
        /// The session start is the moment this manager is created.
        /// </summary>
        public ReportConfigData ActivityData { get; set; } = new ReportConfigData { SessionStartDate = DateTime.Now };

        public int ErrorCount { get; set; }

        public int OnlineScannerCount { get; set; }

        public ObservableCollection<CascadedModel> OnlineScannerTree
        {
            get { return onlineScannerTree; }
        }

        public ObservableCollection<OfflineCascadedModel> OfflineScannerTree
        {
            get { return offlineScannerTree; }
        }

        /// <summary>
        /// The driver; the scanners it finds make the scanner tree.
        /// </summary>
        private RSMControl rsmControl
        {
            get { return control; }
            set
            {
                // The handler is removed from the previous driver first, so a replaced driver
                // raises no more events here, and setting the same driver again keeps a single
                // subscription. A null value throws at the subscription below.
                if (control != null)
                {
                    control.ScannersFound -= rsmControl_ScannersFound;
                }
                control = value;
                control.ScannersFound += rsmControl_ScannersFound;
            }
        }

        #endregion

        #region Scanner Tree

        /// <summary>
        /// The driver lists the connected scanners: scanners no longer listed go offline, new ones join the tree under their
        /// cradle and have their configuration name read; a scanner of the swap job that comes back rejoins the job.
        /// </summary>
        private void rsmControl_ScannersFound(object sender, RSMScannerDiscoveryArgs e)
        {
            List<ScannerEx> found = new List<ScannerEx>();
            List<ScannerEx> returned = new List<ScannerEx>();
            lock (lockObj)
            {
                // A scanner counts as gone unless the driver lists one with the same ID and the
                // same serial number. A different scanner that reuses an ID is therefore handled
                // as a removal followed by an addition. ToList copies the matches before anything
                // is removed, because a dictionary may not change while it is being enumerated.
                foreach (ScannerEx gone in scannerDictionary.Values.Where(s => !e.Scanners.Any(f => f.Id == s.ID && f.SerialNumber == s.SerialNumber)).ToList())
                {
                    scannerDictionary.Remove(gone.ID);
                    gone.TimeStamp = DateTime.Now;
                    offlineScannerTree.Add(new OfflineCascadedModel { Item = gone });
                }
                // Only IDs missing from the dictionary are treated as new, and these include the
                // IDs that were just removed above.
                foreach (RSMScanner scanner in e.Scanners.Where(f => !scannerDictionary.ContainsKey(f.Id)))
                {
                    ScannerEx scannerEx = new ScannerEx
                    {
                        ID = scanner.Id,
                        ParentScannerID = scanner.ParentScannerID,
                        Model = scanner.Model,
                        SerialNumber = scanner.SerialNumber,
                        Firmware = scanner.Firmware,
                        Plugin = scanner.PlugIn,
                        ConfigurationName = scanner.ConfigName,
                        Scanner = scanner,
                        TimeStamp = DateTime.Now
                    };
                    // A returning scanner is matched to its offline entry by serial number, so it
                    // is found even when it comes back under a new ID.
                    OfflineCascadedModel offline = offlineScannerTree.FirstOrDefault(o => ((ScannerEx)o.Item).SerialNumber == scanner.SerialNumber);
                    if (offline != null)
                    {
                        offlineScannerTree.Remove(offline);
                        // The scanner rejoins the swap job only when that job has a configuration
                        // file and the old offline object is still one of its targets. Remove both
                        // checks this and takes the old object out; the new ScannerEx is put back
                        // only after the configuration check below.
                        if (swapJob != null && swapJob.ConfigFilename != null && swapJob.TargetScannerList.Remove((ScannerEx)offline.Item))
                        {
                            returned.Add(scannerEx);
                        }
                    }
                    scannerDictionary.Add(scanner.Id, scannerEx);
                    found.Add(scannerEx);
                }
                // The tree is rebuilt whole, and a root is any scanner whose parent ID is not
                // connected. For example, cradle 5 with no connected parent and cordless 7 with
                // ParentScannerID 5 give one root node, 5, holding child 7.
                onlineScannerTree.Clear();
                foreach (ScannerEx root in scannerDictionary.Values.Where(s => !scannerDictionary.ContainsKey(s.ParentScannerID)))
                {
                    onlineScannerTree.Add(cascade(root));
                }
                OnlineScannerCount = scannerDictionary.Count;
            }
            // Each new scanner is refreshed after the lock has been released.
            foreach (ScannerEx scanner in found)
            {
                RefreshScanner(scanner.Scanner);
            }
            if (returned.Count > 0)
            {
                lock (lockObj)
                {
                    // swapJob is read once into a local, so the check and the re-adding below both
                    // use the same job.
                    DSLScannerJob job = swapJob;
                    // When the configuration check on the returned scanners reports an error, none
                    // of them rejoin the job.
                    if (!checkForConfigDownload(new ObservableCollection<ScannerEx>(returned), job.ConfigFilename, true).IsError)
                    {
                        returned.ForEach(s => s.DSLJobID = job.ID);
                        job.TargetScannerList.AddRange(returned);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the node for a scanner and, through recursion, the nodes of every scanner whose
        /// ParentScannerID is this scanner's ID.
        /// </summary>
        private CascadedModel cascade(ScannerEx scanner)
        {
            CascadedModel node = new CascadedModel(scanner);
            foreach (ScannerEx child in GetChildScanners(scanner))
            {
                node.Children.Add(cascade(child));
            }
            return node;
        }

        /// <summary>
        /// The scanner at the top of the scanner's tree: the cradle of a cordless scanner, else the scanner itself.
        /// </summary>
        private ScannerEx GetRootScanner(ScannerEx scanner)
        {
            ScannerEx parent;
            // The loop climbs parent links while the parent is connected. For cordless 7 under
            // cradle 5 it goes from 7 to 5, then stops because 5's parent is not in the
            // dictionary.
            while (scannerDictionary.TryGetValue(scanner.ParentScannerID, out parent))
            {
                scanner = parent;
            }
            return scanner;
        }

        private List<ScannerEx> GetChildScanners(ScannerEx scanner)
        {
            return scannerDictionary.Values.Where(s => s.ParentScannerID == scanner.ID).ToList();
        }

        /// <summary>
        /// Locks the scanner's whole tree (its cradle and the cradle's scanners) for a job.
        /// </summary>
        private void lockScannerTreeForScanner(RSMScanner scanner)
        {
            ScannerEx scannerEx;
            // A scanner that is not in the dictionary locks nothing.
            if (scannerDictionary.TryGetValue(scanner.Id, out scannerEx))
            {
                ScannerEx root = GetRootScanner(scannerEx);
                // Every connected scanner with the same root is locked, so locking cordless 7 also
                // locks cradle 5 and every other scanner under 5.
                foreach (ScannerEx member in scannerDictionary.Values.Where(s => GetRootScanner(s) == root))
                {
                    member.IsLock = true;
                }
            }
        }

        /// <summary>
        /// True when the connected scanner is busy or locked by a job, or its cradle is busy.
        /// </summary>
        public bool IsBusy(int scannerID)
        {
            lock (lockObj)
            {
                ScannerEx scanner;
                // An ID that is not connected gives false. A cordless scanner counts as busy when
                // its root cradle is busy, but not just because a sibling scanner is busy.
                return scannerDictionary.TryGetValue(scannerID, out scanner) && (scanner.IsBusy || scanner.IsLock || GetRootScanner(scanner).IsBusy);
            }
        }

        #endregion

        #region Firmware Download

        /// <summary>
        /// One firmware for the group: the scanners must take the same plug-in and no cradle may be in multipoint mode; the
        /// job is made for the scanner with the oldest firmware and each target gets the token its download is cancelled by.
        /// </summary>
        private DSLScannerJob checkForFWDownload(ObservableCollection<ScannerEx> scanners)
        {
            DSLScannerJob job = new DSLScannerJob(DSLScannerJobErrorTypes.NoError);
            job.TargetScannerList = scanners.ToList<ScannerEx>();
            List<RSMScanner> rsmScanners = job.TargetScannerList.Select(s => s.Scanner).ToList();
            RSMScanner oldest;

            // The checks run in this order, and only the first failure is recorded.
            // CompareRSMScanners also returns the scanner with the oldest firmware, and that
            // scanner's latest plug-in must be available.
            if (!AppManager.CompareRSMScanners(rsmScanners, out oldest))
            {
                job.ErrorType = DSLScannerJobErrorTypes.DifferentPluginsRequired;
            }
            else if (!AppManager.IsBluetoothScannersFirmwareDownloadReady(rsmScanners))
            {
                job.ErrorType = DSLScannerJobErrorTypes.BTMultipleScanners;
            }
            else if (!oldest.LatestPlugIn.IsAvailable)
            {
                job.ErrorType = DSLScannerJobErrorTypes.PluginNotAvailable;
            }
            job.IsError = job.ErrorType != DSLScannerJobErrorTypes.NoError;
            if (job.IsError)
            {
                // A failed check returns before any scanner is tagged or locked and before the job
                // is registered in jobList.
                return job;
            }

            job.RSMScannerObject = oldest;
            foreach (ScannerEx scanner in job.TargetScannerList)
            {
                scanner.DSLJobID = job.ID;
                // Every target scanner gets a fresh Guid, even when several share one job.
                scanner.UserState = Guid.NewGuid();
                lockScannerTreeForScanner(scanner.Scanner);
            }
            // The job is registered under its ID, replacing any job already stored under that ID.
            jobList[job.ID] = job;
            job.IsMultipleScanners = job.TargetScannerList.Count > 1;
            return job;
        }

        #endregion

        #region Logging

        /// <summary>
        /// Logging is switched on by a value under the DSL registry key; the log goes to the log folder.
        /// </summary>
        private void setupLogging()
        {
            // Registry.GetValue gives null when the key does not exist and gives the default 0
            // when the value is missing. Any non-zero value turns logging on.
            object enabled = Microsoft.Win32.Registry.GetValue(LOGING_REGISTRY_KEY, "Logging", 0);
            if (enabled != null && Convert.ToInt32(enabled) != 0)
            {
                // The log folder is created if it does not exist before the listener opens DSL.log
                // in it.
                Directory.CreateDirectory(Paths.LogPath);
                logger.Listeners.Add(new TextWriterTraceListener(Paths.LogPath + @"\DSL.log"));
                logger.Switch.Level = SourceLevels.All;
            }
        }

        private void log(string message, Exception ex, TraceEventType eventType)
        {
            // The exception's message is appended directly after the message with no separator,
            // and no stack trace is written. Flushing after every event keeps the file up to date.
            logger.TraceEvent(eventType, 0, ex == null ? message : message + ex.Message);
            logger.Flush();
        }

        #endregion
    }
}
