/*
 * Adds the driver's licence body to a parsing report: a details block from the info set
 * beforehand, then, when the scanner has a parsing category, a numbered table of its rules.
 */
using System.Collections.Generic;
using NGSolutionGlobals;

namespace NGReporter
{
    /// <summary>
    /// The driver's licence parsing of a configuration: what its parsing supports, then each rule with its actions
    /// in the order the scanner applies them.
    /// </summary>
    public class DLParsingReport : ParsingReport
    {
        public void InitDLParsingReport()
        {
            LoadResources("DLParsingReport");
        }

        public void SetDLParsingInfo(DLParsingReportInfo info)
        {
            // AddBody casts this back to DLParsingReportInfo, so it must be set before the body is
            // built.
            this.info = info;
        }

        private protected override void AddBody(ReportContent content)
        {
            DLParsingReportInfo parsing = (DLParsingReportInfo)info;
            AddDetails(content, new[] { "Parsing rule", "Date formats", "Date format", "Gender options", "Gender format" }, parsing.DLParsingRuleName,
                YesNo(parsing.DLParsingDateFormatSupported), parsing.DLParsingDateFormat, YesNo(parsing.DLParsingGenderFormatSupported), parsing.DLParsingGenderFormat);
            // Without a parsing category the report ends after the details, with no Rules heading
            // or table.
            if (scanner.DLParsingParameterCat == null)
            {
                return;
            }
            List<string[]> rows = new List<string[]> { new[] { "#", "Rule", "Actions" } };
            foreach (DLParsingRule rule in scanner.DLParsingParameterCat.Rules)
            {
                // rows.Count is read before the add, so with the title row already in place the
                // first rule is numbered 1, the second 2.
                rows.Add(new[] { rows.Count.ToString(), rule.RuleName, string.Join(", ", rule.Actions) });
            }
            content.AddHeading("Rules", 1);
            content.AddTable(rows, true, 1, 5, 5);
        }
    }
}
