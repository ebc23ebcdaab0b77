/*
 * Bundles what a statistics report needs: the scanner's statistics, untyped statistic and
 * slowest-decode data, a timestamp, and print options such as full report and single-print height.
 */
using System;
using System.Collections.Generic;
using NGStatistics;

namespace NGSolutionGlobals
{
    public class StatisticsReportData
    {
        public List<string> ExpList { get; set; }

        public bool IsHGDataAvailable { get; set; }

        public bool PrintFullReport { get; set; }

        public double SinglePrintActualHeight { get; set; }

        public object SlowestDecDataforPrint { get; set; }

        public object StatData { get; set; }

        public StatScanner StatScanner { get; set; }

        public string TimeStamp { get; set; }
    }
}
