/*
 * Holds a staging session or scanner list for the staging reports: its filter, start and end as
 * text and as dates, error text, scanner count and the scanners themselves.
 */
using System;
using System.Collections.Generic;

namespace NGReporter
{
    public class StagingReportInfo
    {
        public string Filter { get; set; }

        public string SessionEnd { get; set; }

        public DateTime SessionEndDate { get; set; }

        public string SessionStart { get; set; }

        public DateTime SessionStartDate { get; set; }

        public List<ScannerStagingInfo> StagingScannerList { get; set; }

        public string errors { get; set; }

        public int scannerCnt { get; set; }
    }
}
