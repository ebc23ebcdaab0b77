/*
 * Carries bi-optic report settings, adding nothing to the summary information.
 */
namespace NGReporter
{
    public class BiOpticReportInfo : SummaryReportInfo
    {
    }
}
