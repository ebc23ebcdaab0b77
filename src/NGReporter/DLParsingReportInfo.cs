/*
 * Holds the driver's licence parsing values the report prints; both Supported flags go through
 * YesNo first.
 */
namespace NGReporter
{
    public class DLParsingReportInfo : SummaryReportInfo
    {
        public string DLParsingDateFormat { get; set; }

        public bool DLParsingDateFormatSupported { get; set; }

        public string DLParsingGenderFormat { get; set; }

        public bool DLParsingGenderFormatSupported { get; set; }

        public string DLParsingRuleName { get; set; }
    }
}
