/*
 * Turns the scanner handed to SetParamInfo into report content. AddBody walks its parameter tree
 * depth-first, and subclasses decide through Includes which parameters count and give the table's
 * columns, widths and rows. Caption turns a value into text. Consecutive included parameters of
 * one list share a table, and a titled group opens a heading one level deeper. A group with
 * nothing to show anywhere below it is skipped. Without SetParamInfo, or with a scanner that has
 * no parameter list, AddBody adds nothing.
 */
using System.Collections.Generic;
using NGSolutionGlobals;

namespace NGReporter
{
    /// <summary>
    /// A report of a configuration's parameters as the program shows them: the scanner's parameter tree,
    /// titled groups as headings and each group's parameters as a table.
    /// </summary>
    public abstract class ParameterReport : ReportBase
    {
        protected Scanner scanner;

        public void SetParamInfo(Scanner scanner)
        {
            this.scanner = scanner;
        }

        protected abstract string[] Columns { get; }

        protected abstract double[] ColumnWidths { get; }

        protected abstract string[] Row(Parameter parameter);

        protected virtual bool Includes(Parameter parameter)
        {
            return true;
        }

        private protected override void AddBody(ReportContent content)
        {
            if (scanner != null && scanner.ScannerParameters != null)
            {
                AddItems(content, scanner.ScannerParameters, 1);
            }
        }

        private void AddItems(ReportContent content, List<ParameterItem> items, int level)
        {
            // rows stays null until the first included parameter, so a table is only created when
            // it has a row. It is reset after each group, so parameters that follow a group start
            // a new table below it rather than joining the one above.
            List<string[]> rows = null;
            foreach (ParameterItem item in items)
            {
                Parameter parameter = item.Item as Parameter;
                ParameterGroup group = item.Item as ParameterGroup;
                if (parameter != null && Includes(parameter))
                {
                    if (rows == null)
                    {
                        rows = new List<string[]> { Columns };
                        // The table is added as soon as it is opened, with rows still holding only
                        // the header line; the following parameters of this list are appended to
                        // that same list object.
                        content.AddTable(rows, true, ColumnWidths);
                    }
                    rows.Add(Row(parameter));
                }
                else if (group != null && Shows(group.Items))
                {
                    rows = null;
                    // A group whose title is hidden or blank adds no heading and keeps its items
                    // at the current level. For example, an untitled group inside a titled level-1
                    // group puts its tables under that same heading.
                    bool titled = group.ShowTitle && !string.IsNullOrWhiteSpace(group.Title);
                    if (titled)
                    {
                        content.AddHeading(group.Title, level);
                    }
                    AddItems(content, group.Items, titled ? level + 1 : level);
                }
            }
        }

        /// <summary>
        /// Uses the same test as AddItems at every depth, so a heading is emitted only for a group
        /// that will print at least one row.
        /// </summary>
        private bool Shows(List<ParameterItem> items)
        {
            foreach (ParameterItem item in items)
            {
                Parameter parameter = item.Item as Parameter;
                ParameterGroup group = item.Item as ParameterGroup;
                if ((parameter != null && Includes(parameter)) || (group != null && Shows(group.Items)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The text of a value: its caption, else the caption listed for it, else the value itself.
        /// </summary>
        protected static string Caption(Parameter parameter, ParameterValue value)
        {
            ParameterValue listed;
            if (value == null)
            {
                return "";
            }
            if (!string.IsNullOrEmpty(value.Caption))
            {
                return value.Caption;
            }
            // Falls back to the parameter's listed values keyed by the raw value. For example, a
            // value "1" with no caption whose listed entry is captioned "Enabled" prints
            // "Enabled"; with no listed entry or caption, "1" itself is printed.
            if (parameter.ParaValues != null && value.Value != null && parameter.ParaValues.TryGetValue(value.Value, out listed) && !string.IsNullOrEmpty(listed.Caption))
            {
                return listed.Caption;
            }
            return value.Value;
        }
    }
}
