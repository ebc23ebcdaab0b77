/*
 * Builds the UDI parsing section of a configuration report. It starts with a details block holding
 * the parsing rule name and the date and GRAI format settings. Then, for each parsing standard of
 * the scanner's UDI category, it adds a heading and a numbered table of that standard's fields.
 * SetUDIParsingInfo stores the details in the base class's info field, and AddBody reads them back
 * from there.
 */
using System.Collections.Generic;
using NGSolutionGlobals;

namespace NGReporter
{
    /// <summary>
    /// The UDI parsing of a configuration: what its parsing supports, then each standard, enabled or not, with its
    /// fields in output order, their formats and separators.
    /// </summary>
    public class UDIParsingReport : ParsingReport
    {
        public void InitUDIParsingReport()
        {
            LoadResources("UDIParsingReport");
        }

        public void SetUDIParsingInfo(UDIParsingReportInfo info)
        {
            this.info = info;
        }

        private protected override void AddBody(ReportContent content)
        {
            // SetUDIParsingInfo must have been called before the body is built, or this cast has
            // no UDIParsingReportInfo to work on.
            UDIParsingReportInfo parsing = (UDIParsingReportInfo)info;
            AddDetails(content, new[] { "Parsing standard", "Date formatting", "Date format", "GRAI formatting", "GRAI format" }, parsing.UDIParsingRuleName,
                YesNo(parsing.UDIParsingDateFormatSupported), parsing.UDIParsingDateFormat, YesNo(parsing.UDIParsingGRAIFormatSupported), parsing.UDIParsingGraiFormat);
            // Without a UDI category the report ends after the details block.
            if (scanner.UdiParameterCat == null)
            {
                return;
            }
            foreach (UDIStandard standard in scanner.UdiParameterCat.ParsingStandards.Values)
            {
                content.AddHeading(standard.DisplayName + (standard.IsEnabled ? "" : " (disabled)"), 1);
                List<string[]> rows = new List<string[]> { new[] { "#", "Field", "Format", "Separator" } };
                foreach (UDIParsingField field in standard.DataSet)
                {
                    string value = field.PauseSeperator == null ? field.FieldValue : field.FieldValue + " " + field.PauseSeperator.CurrentValue;
                    // The header is row 0, so rows.Count numbers the fields from 1: the third
                    // field added gets "3". A missing modifier or separator leaves its cell null.
                    rows.Add(new[] { rows.Count.ToString(), value, field.FieldModifier?.FieldValue, field.Seperator?.FieldValue });
                }
                // A standard with no fields gets only its heading.
                if (rows.Count > 1)
                {
                    content.AddTable(rows, true, 1, 4, 3, 2);
                }
            }
        }
    }
}
