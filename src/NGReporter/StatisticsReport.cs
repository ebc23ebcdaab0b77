/*
 * Builds a statistics report from the StatisticsReportInfo given to SetStatisticsInfo and the
 * StatScanner given to SetParamInfo or GenerateStatFixedDocumentReport; both must be set before
 * the body is built. AddBody prints the scanner's details, then a headed table for each selected
 * group that has values for this scanner, and then up to two images.
 */
using System;
using System.Collections.Generic;
using System.Windows.Documents;
using NGStatistics;

namespace NGReporter
{
    /// <summary>
    /// A scanner's statistics: the scanner, then its statistics group by group (all groups, or only those asked
    /// for), and the pictures of the slowest decode and the decode-time histogram when given.
    /// </summary>
    public class StatisticsReport : ReportBase
    {
        private StatScanner statScanner;

        public void InitStatisticsReport()
        {
            LoadResources("StatisticsReport");
        }

        public void SetStatisticsInfo(StatisticsReportInfo info)
        {
            this.info = info;
        }

        public void SetParamInfo(StatScanner statScanner)
        {
            this.statScanner = statScanner;
        }

        public FixedDocument GenerateStatFixedDocumentReport(StatScanner statScanner)
        {
            SetParamInfo(statScanner);
            return GenerateFixedDocumentReport();
        }

        private protected override void AddBody(ReportContent content)
        {
            // info must have been set through SetStatisticsInfo, since the cast needs a
            // StatisticsReportInfo.
            StatisticsReportInfo statistics = (StatisticsReportInfo)info;
            AddDetails(content, new[] { "Model", "Scanner firmware", "Date of manufacture", "Time stamp" },
                statistics.ModelNumber, statistics.Firmware, statistics.DateOfManu, statistics.TimeStamp);

            Dictionary<string, StatGroup> groups = new Dictionary<string, StatGroup>();
            // The call fills groups. Each group's ID is then used as a key into the returned
            // definitions.
            Dictionary<string, List<StatDefinitionItem>> definitions = StatisticsManager.GetManager().GetAllDefinitions(groups);
            foreach (StatGroup group in groups.Values)
            {
                // Unless the report is full, only groups listed in ExpList are printed, and a null
                // ExpList then prints no groups.
                if (!statistics.IsFullReport && (statistics.ExpList == null || !statistics.ExpList.Contains(group.ID)))
                {
                    continue;
                }
                List<string[]> rows = new List<string[]> { new[] { "ID", "Statistic", "Value" } };
                foreach (StatDefinitionItem definition in definitions[group.ID])
                {
                    StatItem item;
                    // Definitions with no value on this scanner are left out. A group with none of
                    // its statistics present gets neither a heading nor a table.
                    if (statScanner.Statistics.TryGetValue(definition.ID, out item))
                    {
                        rows.Add(new[] { item.ID, item.Name, Convert.ToString(item.DisplayValue) });
                    }
                }
                if (rows.Count > 1)
                {
                    content.AddHeading(group.Name, 1);
                    // Column shares of 1, 4 and 2 give the statistic name most of the width.
                    content.AddTable(rows, true, 1, 4, 2);
                }
            }

            if (statistics.SlowestDecDataforPrint != null)
            {
                content.AddImage(statistics.SlowestDecDataforPrint, "Slowest decode");
            }
            if (statistics.IsHGDataAvailable && statistics.StatData != null)
            {
                // Converts 96-per-inch units to hundredths of an inch. For example, a height of
                // 480 becomes 500.
                content.AddImage(statistics.StatData, "Decode time histogram", statistics.SinglePrintActualHeight * 100 / 96);
            }
        }
    }
}
