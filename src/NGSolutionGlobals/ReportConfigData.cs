/*
 * Carries the settings and data of one report: its type, mode and filter, the session start and
 * end as text and as dates, scan totals and the items to list. Both item lists start empty rather
 * than null.
 */
using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class ReportConfigData
    {
        public List<DataViewInfo> DataViewScanItem { get; set; } = new List<DataViewInfo>();

        public ScannerEx DataViewScannerObj { get; set; }

        public bool DisplaySpecialChars { get; set; }

        public string Errors { get; set; }

        public string Filter { get; set; }

        public string Mode { get; set; }

        public List<object> ReportScanItem { get; set; } = new List<object>();

        public string ReportType { get; set; }

        public int ScannerTotal { get; set; }

        public string SessionEnd { get; set; }

        public DateTime SessionEndDate { get; set; }

        public string SessionStart { get; set; }

        public DateTime SessionStartDate { get; set; }

        public int TotalScans { get; set; }
    }
}
