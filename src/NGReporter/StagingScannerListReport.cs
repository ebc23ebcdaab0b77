namespace NGReporter
{
    /// <summary>
    /// The scanners of the staging inventory, as filtered: who they are, what they hold and what they did last.
    /// </summary>
    public class StagingScannerListReport : StagingReportBase
    {
        private static readonly int[] columns = { 0, 2, 3, 5, 6, 7, 8, 9, 10, 11 };

        protected override int[] Columns
        {
            get { return columns; }
        }

        public void InitScannerListReport()
        {
            LoadResources("StagingScannerListReport");
        }
    }
}
