/*
 * Page orientation; ParsingReport stores it in the base report as an integer.
 */
namespace NGReporter
{
    public enum ReportOrientation
    {
        PORTRAIT = 0,
        LANDSCAPE = 1
    }
}
