using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using NGScannerCommunication;
using NGSolutionGlobals;

namespace NGApplicationManager
{
    public partial class DSLManager
    {
        private static volatile DSLManager instance;
        private static object syncRoot = new object();
        private RSMControl rsmControl;
        private DSLScannerJob swapJob;

        public bool IsAllSimilar { get; set; }
        public ReportConfigData ActivityData { get; set; }
        public int ErrorCount { get; set; }
        public int OnlineScannerCount { get; set; }
        public ObservableCollection<OfflineCascadedModel> OfflineScannerTree { get; } = new ObservableCollection<OfflineCascadedModel>();

        public bool IsBusy(int scannerID) { throw new NotImplementedException(); }
        private ScannerEx GetRootScanner(ScannerEx scanner) { throw new NotImplementedException(); }
        private List<ScannerEx> GetChildScanners(ScannerEx scanner) { throw new NotImplementedException(); }
        private DSLScannerJob checkForFWDownload(ObservableCollection<ScannerEx> scanners) { throw new NotImplementedException(); }
        private void lockScannerTreeForScanner(RSMScanner scanner) { throw new NotImplementedException(); }
        /// <summary>
        /// Logging is switched on by a value under the DSL registry key; the log goes to the log folder.
        /// </summary>
        private void setupLogging()
        {
            object enabled = Microsoft.Win32.Registry.GetValue(LOGING_REGISTRY_KEY, "Logging", 0);
            if (enabled != null && Convert.ToInt32(enabled) != 0)
            {
                Directory.CreateDirectory(Paths.LogPath);
                logger.Listeners.Add(new TextWriterTraceListener(Paths.LogPath + @"\DSL.log"));
                logger.Switch.Level = SourceLevels.All;
            }
        }

        private void log(string message, Exception ex, TraceEventType eventType)
        {
            logger.TraceEvent(eventType, 0, ex == null ? message : message + ex.Message);
            logger.Flush();
        }
    }
}
