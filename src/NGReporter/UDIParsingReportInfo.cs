/*
 * Carries the UDI parsing details a report prints: the rule name, plus the date and GRAI formats
 * and whether each is supported.
 */
namespace NGReporter
{
    public class UDIParsingReportInfo : SummaryReportInfo
    {
        public string UDIParsingDateFormat { get; set; }

        public bool UDIParsingDateFormatSupported { get; set; }

        public bool UDIParsingGRAIFormatSupported { get; set; }

        public string UDIParsingGraiFormat { get; set; }

        public string UDIParsingRuleName { get; set; }
    }
}
