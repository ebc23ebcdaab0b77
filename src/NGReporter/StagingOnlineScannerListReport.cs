namespace NGReporter
{
    /// <summary>
    /// The scanners of the staging inventory that are connected now (the online list) and those that are not (the
    /// offline list): the offline list shows no activity but when the scanner was made.
    /// </summary>
    public class StagingOnlineScannerListReport : StagingReportBase
    {
        private static readonly int[] onlineColumns = { 0, 2, 3, 7, 8, 9, 10, 11 };
        private static readonly int[] offlineColumns = { 0, 2, 3, 5, 7, 8, 9, 11 };

        public StagingOnlineScannerListReport(bool isOnlineList)
        {
            IsOnlineList = isOnlineList;
        }

        public bool IsOnlineList { get; set; }

        protected override int[] Columns
        {
            get { return IsOnlineList ? onlineColumns : offlineColumns; }
        }

        public void InitScannerListReport()
        {
            LoadResources(IsOnlineList ? "StagingOnlineScannerListReport" : "StagingOfflineScannerListReport");
        }

        public void SaveOfflineCSVReport(string fileName)
        {
            SaveCsv(fileName, Rows(offlineColumns), CSVTitleRowVisable);
        }
    }
}
