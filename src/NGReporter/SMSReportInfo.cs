namespace NGReporter
{
    /// <summary>
    /// The header of an SMS package report: the same items as a configuration's.
    /// </summary>
    public class SMSReportInfo : SummaryReportInfo
    {
    }
}
