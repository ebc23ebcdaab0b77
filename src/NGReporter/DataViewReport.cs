/*
 * Builds the data-view report from the session held in dataViewInfo: a details block, then a table
 * of scans, then each scan's image captioned with its time. The same rows feed both the printed
 * table and the CSV export, so a column change affects both. The info starts with an empty scan
 * list, so a report built before SetDataViewReportInfo has only its title row.
 */
using System.Collections.Generic;
using System.Text;
using NGSolutionGlobals;

namespace NGReporter
{
    /// <summary>
    /// The scans of a data-view session: the scanner and session, then each scan's time, symbology, length, mode,
    /// the data as output and as read; control characters are named (&lt;CR&gt;) when asked.
    /// </summary>
    public class DataViewReport : ReportBase
    {
        /// <summary>
        /// Indexed by character code 0 to 31, so the order must follow ASCII; code 13 gives CR,
        /// which Shown writes as &lt;CR&gt;.
        /// </summary>
        private static readonly string[] controlNames = ("NUL SOH STX ETX EOT ENQ ACK BEL BS HT LF VT FF CR SO SI " +
            "DLE DC1 DC2 DC3 DC4 NAK SYN ETB CAN EM SUB ESC FS GS RS US").Split(' ');

        private DataViewReportInfo dataViewInfo = new DataViewReportInfo { DataVieItemList = new List<DataViewInfo>() };

        public DataViewReport()
        {
            // Starts true, so the title row flag is on for the CSV export unless a caller clears
            // it.
            CSVTitleRowVisable = true;
        }

        public new ReportOrientation PageOrientation
        {
            get { return (ReportOrientation)base.PageOrientation; }
            set { base.PageOrientation = (int)value; }
        }

        public bool CSVTitleRowVisable { get; set; }

        public bool DisplaySpecialChars { get; set; }

        public DataViewReportInfo GetDataReportViewInfo()
        {
            return dataViewInfo;
        }

        public void SetDataViewReportInfo(DataViewReportInfo dataViewReportInfo)
        {
            dataViewInfo = dataViewReportInfo;
        }

        public void InitDataViewReport()
        {
            LoadResources("DataViewReport");
        }

        public void SaveCSVReport(string fileName)
        {
            SaveCsv(fileName, Rows(), CSVTitleRowVisable);
        }

        private protected override void AddBody(ReportContent content)
        {
            DataViewReportInfo view = dataViewInfo;
            AddDetails(content, new[] { "Model", "Serial number", "Configuration", "Firmware", "Plug-in", "Report", "Mode", "Session start", "Scans" },
                view.ModelNumber, view.SerialNumber, view.ConfigName, view.FirmwareVersion, view.PlugInName, view.ReportType, view.Mode, view.SessionStart, view.TotalScans.ToString());
            content.AddTable(Rows(), true, 2, 1, 2, 1, 1, 3, 3);
            foreach (DataViewInfo item in view.DataVieItemList)
            {
                // Only scans that carry image data add an image, and images come after the table.
                if (item.ImageData != null)
                {
                    content.AddImage(item.ImageData, item.ItemTime);
                }
            }
        }

        /// <summary>
        /// The title row, then one row per scan.
        /// </summary>
        private List<string[]> Rows()
        {
            // The data column shows SanDataOutput and the raw column RawData, both passed through
            // Shown.
            List<string[]> rows = new List<string[]> { new[] { "Time", "Type", "Symbology", "Length", "Mode", "Data", "Raw data" } };
            foreach (DataViewInfo item in dataViewInfo.DataVieItemList)
            {
                rows.Add(new[] { item.ItemTime, item.ItemType, item.ItemTypeDesc, item.ItemLength, item.ItemMode, Shown(item.SanDataOutput), Shown(item.RawData) });
            }
            return rows;
        }

        private string Shown(string data)
        {
            // Without DisplaySpecialChars the data comes back unchanged, and null stays null
            // rather than becoming empty.
            if (!DisplaySpecialChars || data == null)
            {
                return data;
            }
            StringBuilder shown = new StringBuilder();
            foreach (char c in data)
            {
                // Codes below 32 and DEL (127) become a bracketed name while all other characters,
                // including those above 127, pass through; "A\r" becomes "A<CR>".
                if (c < 32 || c == 127)
                {
                    shown.Append('<').Append(c == 127 ? "DEL" : controlNames[c]).Append('>');
                }
                else
                {
                    shown.Append(c);
                }
            }
            return shown.ToString();
        }
    }
}
