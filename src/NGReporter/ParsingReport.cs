using NGSolutionGlobals;

namespace NGReporter
{
    /// <summary>
    /// A report of a configuration's parsing rules (driver's licence, UDI) under the configuration's header.
    /// </summary>
    public abstract class ParsingReport : ReportBase
    {
        protected Scanner scanner;

        public new ReportOrientation PageOrientation
        {
            get { return (ReportOrientation)base.PageOrientation; }
            set { base.PageOrientation = (int)value; }
        }

        public void SetParamInfo(Scanner scanner)
        {
            this.scanner = scanner;
        }
    }
}
