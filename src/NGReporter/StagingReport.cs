namespace NGReporter
{
    /// <summary>
    /// A staging session: when it ran, how many scanners it staged with how many errors, and every scanner staged.
    /// </summary>
    public class StagingReport : StagingReportBase
    {
        private static readonly int[] columns = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };

        protected override int[] Columns
        {
            get { return columns; }
        }

        public void InitStagingReport()
        {
            LoadResources("StagingReport");
        }

        public void setResourceInfo(ResourceInfo resourceInfo)
        {
            SetResourceInfo(resourceInfo);
        }

        private protected override void AddStagingDetails(ReportContent content, StagingReportInfo stagingInfo)
        {
            AddDetails(content, new[] { "Session start", "Session end", "Scanners", "Errors" },
                stagingInfo.SessionStart, stagingInfo.SessionEnd, stagingInfo.scannerCnt.ToString(), stagingInfo.errors);
        }
    }
}
