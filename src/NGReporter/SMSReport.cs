using NGSolutionGlobals;

namespace NGReporter
{
    /// <summary>
    /// An SMS package as the program shows it: its device groups, triggers and logging.
    /// </summary>
    public class SMSReport : ParameterReport
    {
        public void InitSMSReport()
        {
            LoadResources("SMSReport");
        }

        protected override string[] Columns
        {
            get { return new[] { "Item", "Setting" }; }
        }

        protected override double[] ColumnWidths
        {
            get { return new double[] { 1, 1 }; }
        }

        protected override string[] Row(Parameter parameter)
        {
            return new[] { parameter.Title, Caption(parameter, parameter.CurrentValue) };
        }
    }
}
