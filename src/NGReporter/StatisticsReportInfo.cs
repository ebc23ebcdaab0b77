using System.Collections.Generic;

namespace NGReporter
{
    /// <summary>
    /// The header of a statistics report (the scanner's items of a configuration's header) and what it prints.
    /// </summary>
    public class StatisticsReportInfo : SummaryReportInfo
    {
        public string DateOfManu { get; set; }

        /// <summary>
        /// The IDs of the groups printed when the report is not full (the groups the window shows open).
        /// </summary>
        public List<string> ExpList { get; set; }

        public string Firmware { get; set; }

        public bool IsFullReport { get; set; }

        public bool IsHGDataAvailable { get; set; }

        public string ModelNumber { get; set; }

        /// <summary>
        /// The printed height of StatData, in device-independent pixels.
        /// </summary>
        public double SinglePrintActualHeight { get; set; }

        /// <summary>
        /// The picture of the slowest decode, printed when given.
        /// </summary>
        public object SlowestDecDataforPrint { get; set; }

        /// <summary>
        /// The window's picture of the decode-time histogram, printed when IsHGDataAvailable.
        /// </summary>
        public object StatData { get; set; }

        public string TimeStamp { get; set; }
    }
}
