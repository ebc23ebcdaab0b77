using System;
using System.Collections.Generic;

namespace NGReporter
{
    /// <summary>
    /// What the staging reports share: the staged scanners (one row each, in the columns the report shows),
    /// the session or list details above them, and the rows saved as CSV.
    /// </summary>
    public abstract class StagingReportBase : ReportBase
    {
        private static readonly string[] columnTitles = { "Scanner family", "Host", "Serial number", "Model", "Time stamp", "Date of manufacture",
            "Date of e-programming", "Firmware", "Configuration", "Configuration version", "Activity", "Status" };

        private StagingReportInfo stagingInfo = new StagingReportInfo { StagingScannerList = new List<ScannerStagingInfo>() };

        protected StagingReportBase()
        {
            CSVTitleRowVisable = true;
        }

        public bool CSVTitleRowVisable { get; set; }

        public StagingReportInfo GetStagingReportInfo()
        {
            return stagingInfo;
        }

        public void SetStagingReportInfo(StagingReportInfo stagingReportInfo)
        {
            stagingInfo = stagingReportInfo;
        }

        /// <summary>
        /// The columns shown, as indexes into the scanner's values (see Values).
        /// </summary>
        protected abstract int[] Columns { get; }

        public void SaveCSVReport(string fileName)
        {
            SaveCsv(fileName, Rows(Columns), CSVTitleRowVisable);
        }

        /// <summary>
        /// The details above the scanners: of a list, its filter and scanner count.
        /// </summary>
        private protected virtual void AddStagingDetails(ReportContent content, StagingReportInfo stagingInfo)
        {
            AddDetails(content, new[] { "Filter", "Scanners" }, stagingInfo.Filter, stagingInfo.scannerCnt.ToString());
        }

        private protected override void AddBody(ReportContent content)
        {
            AddStagingDetails(content, stagingInfo);
            content.AddTable(Rows(Columns), true, Array.ConvertAll(Columns, column => 1.0));
        }

        /// <summary>
        /// The title row, then one row per scanner.
        /// </summary>
        protected List<string[]> Rows(int[] columns)
        {
            List<string[]> rows = new List<string[]> { Pick(columnTitles, columns) };
            foreach (ScannerStagingInfo scanner in stagingInfo.StagingScannerList)
            {
                rows.Add(Pick(Values(scanner), columns));
            }
            return rows;
        }

        private static string[] Values(ScannerStagingInfo scanner)
        {
            return new[] { scanner.scannerFamily, scanner.HostName, scanner.serialNumber, scanner.modelNumber, scanner.DateTimeStamp, scanner.DateofManufacture,
                scanner.DateofEProg, scanner.FirmwareVersion, scanner.ConfigFileName, scanner.ConfigFileVersion, scanner.Activity, scanner.Status };
        }

        private static string[] Pick(string[] values, int[] columns)
        {
            return Array.ConvertAll(columns, column => values[column]);
        }
    }
}
