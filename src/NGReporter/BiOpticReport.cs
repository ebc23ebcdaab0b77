namespace NGReporter
{
    /// <summary>
    /// The configuration of a bi-optic scanner: every parameter with its setting and default.
    /// </summary>
    public class BiOpticReport : SummaryReport
    {
        public new ReportOrientation PageOrientation
        {
            get { return (ReportOrientation)base.PageOrientation; }
            set { base.PageOrientation = (int)value; }
        }

        public void InitBiOpticReport()
        {
            LoadResources("BiOpticReport");
        }

        public void SetBiOpticReportInfo(BiOpticReportInfo info)
        {
            SetSummaryInfo(info);
        }
    }
}
