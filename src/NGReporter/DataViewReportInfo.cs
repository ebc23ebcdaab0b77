/*
 * Holds one data-view session for the report: scanner and session details as text, plus the scans
 * in DataVieItemList; TotalScans is printed as given, not counted from that list.
 */
using System;
using System.Collections.Generic;
using NGSolutionGlobals;

namespace NGReporter
{
    public class DataViewReportInfo
    {
        public string ConfigName { get; set; }

        public List<DataViewInfo> DataVieItemList { get; set; }

        public string FirmwareVersion { get; set; }

        public string Mode { get; set; }

        public string ModelNumber { get; set; }

        public string PlugInName { get; set; }

        public string ReportType { get; set; }

        public string SerialNumber { get; set; }

        public string SessionStart { get; set; }

        public int TotalScans { get; set; }
    }
}
