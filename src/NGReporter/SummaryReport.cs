/*
 * Lists a configuration's parameters as a table of title, current setting and default. When
 * OnlyChangedParams is set, it keeps only the parameters whose setting differs from their default.
 * The overrides supply the ParameterReport base class with the column names, their widths, each
 * row and the filter, and InitSummaryReport loads the report's resources.
 */
using NGSolutionGlobals;

namespace NGReporter
{
    /// <summary>
    /// The parameter summary of a configuration: every parameter's setting and default, or only the changed ones.
    /// </summary>
    public class SummaryReport : ParameterReport
    {
        public bool OnlyChangedParams { get; set; }

        public void InitSummaryReport()
        {
            LoadResources("SummaryReport");
        }

        protected override string[] Columns
        {
            get { return new[] { "Parameter", "Setting", "Default" }; }
        }

        protected override double[] ColumnWidths
        {
            get { return new double[] { 3, 2, 2 }; }
        }

        protected override string[] Row(Parameter parameter)
        {
            return new[] { parameter.Title, Caption(parameter, parameter.CurrentValue), Caption(parameter, parameter.DefaultValue) };
        }

        protected override bool Includes(Parameter parameter)
        {
            // Compares the captions rather than the raw values, so two values that Caption renders
            // as the same text count as unchanged.
            return !OnlyChangedParams || Caption(parameter, parameter.CurrentValue) != Caption(parameter, parameter.DefaultValue);
        }
    }
}
