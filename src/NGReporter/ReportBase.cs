/*
 * Holds the settings callers give (margins, paper index, orientation, resources, summary info).
 * BuildContent turns them into a ReportContent in a fixed order: footer lines, titles, the
 * information table, the subclass body from AddBody, then notes. Each output method calls
 * BuildContent again, so settings changed between outputs take effect. The WPF path also passes
 * the logo, scanner and footer pictures to FixedDocumentBuilder. Resources and summary info should
 * be set before any output; a null title array or null info adds nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;

namespace NGReporter
{
    /// <summary>
    /// What every report shares: the page, its resources and header, and the outputs: RTF and CSV files,
    /// and through WPF a FixedDocument to show, print or save as XPS. A report adds its body to the content.
    /// Margins are in hundredths of an inch; PageOrientation 0 is portrait, 1 landscape.
    /// </summary>
    public abstract class ReportBase
    {
        /// <summary>
        /// Sizes are in portrait, in hundredths of an inch. PaperSizeIndex 0 selects Letter and 1
        /// selects A4.
        /// </summary>
        private static readonly PaperType[] paperSizes =
        {
            new PaperType { PaperName = "Letter", Width = 850, Height = 1100 },
            new PaperType { PaperName = "A4", Width = 827, Height = 1169 }
        };

        /// <summary>
        /// Parallel to the values array in BuildContent: same order, nine entries each.
        /// </summary>
        private static readonly string[] infoLabels = { "Scanner", "Serial number", "Plug-in", "Configuration", "File name", "File version", "Firmware", "Modified", "Printed" };

        protected ResourceInfo resources = new ResourceInfo();
        protected SummaryReportInfo info;

        protected ReportBase()
        {
            // Fifty hundredths gives half-inch margins.
            LeftMargin = RightMargin = TopMargin = BottomMargin = 50;
        }

        public int LeftMargin { get; set; }

        public int RightMargin { get; set; }

        public int TopMargin { get; set; }

        public int BottomMargin { get; set; }

        public int PaperSizeIndex { get; set; }

        public int PageOrientation { get; set; }

        public ResourceInfo GetResourceInfo()
        {
            return resources;
        }

        public void SetResourceInfo(ResourceInfo resourceInfo)
        {
            resources = resourceInfo;
        }

        public void SetSummaryInfo(SummaryReportInfo summaryInfo)
        {
            info = summaryInfo;
        }

        public Dictionary<string, PaperType> GetPaperSizeList()
        {
            // A new dictionary is built on each call, keyed by paper name.
            Dictionary<string, PaperType> papers = new Dictionary<string, PaperType>();
            foreach (PaperType paper in paperSizes)
            {
                papers.Add(paper.PaperName, paper);
            }
            return papers;
        }

        /// <summary>
        /// The page's width and height as printed (orientation applied), in hundredths of an inch.
        /// </summary>
        protected void GetPageSize(int paperSizeIndex, int pageOrientation, out double width, out double height)
        {
            // An index out of range falls back to Letter. Landscape swaps the two sides, so A4
            // landscape is 1169 by 827.
            PaperType paper = paperSizes[paperSizeIndex >= 0 && paperSizeIndex < paperSizes.Length ? paperSizeIndex : 0];
            width = pageOrientation == (int)ReportOrientation.LANDSCAPE ? paper.Height : paper.Width;
            height = pageOrientation == (int)ReportOrientation.LANDSCAPE ? paper.Width : paper.Height;
        }

        /// <summary>
        /// Loads the report's titles into its resources, which callers may hold already.
        /// </summary>
        protected void LoadResources(string report)
        {
            // Only the titles are replaced; footer text, logo and the other resource fields are
            // kept.
            resources.title = ReporterData.Titles(report);
        }

        /// <summary>
        /// Adds a table of the labelled values that are given.
        /// </summary>
        private protected static void AddDetails(ReportContent content, string[] labels, params string[] values)
        {
            List<string[]> rows = new List<string[]>();
            for (int i = 0; i < values.Length; i++)
            {
                // A null or empty value drops its label too, so labels must have at least as many
                // entries as values. If every value is empty, no table is added.
                if (!string.IsNullOrEmpty(values[i]))
                {
                    rows.Add(new[] { labels[i], values[i] });
                }
            }
            if (rows.Count > 0)
            {
                // Column shares 1 and 3 give the label column a quarter of the line.
                content.AddTable(rows, false, 1, 3);
            }
        }

        protected static string YesNo(bool value)
        {
            return value ? "Yes" : "No";
        }

        private protected abstract void AddBody(ReportContent content);

        internal ReportContent BuildContent()
        {
            double width, height;
            GetPageSize(PaperSizeIndex, PageOrientation, out width, out height);
            ReportContent content = new ReportContent
            {
                PageWidth = width,
                PageHeight = height,
                LeftMargin = LeftMargin,
                RightMargin = RightMargin,
                TopMargin = TopMargin,
                BottomMargin = BottomMargin,
                Landscape = PageOrientation == (int)ReportOrientation.LANDSCAPE
            };

            foreach (string line in new[] { resources.FooterTextLine1, resources.FooterTextLine2, resources.Hyperlink })
            {
                // Empty footer lines are dropped, so the page builder reserves space only for the
                // lines that are present.
                if (!string.IsNullOrEmpty(line))
                {
                    content.Footer.Add(line);
                }
            }

            bool first = true;
            // The first non-empty title becomes the main heading and the others become text. The
            // empty entries that Titles pads with are skipped.
            foreach (string title in resources.title ?? new string[0])
            {
                if (string.IsNullOrEmpty(title))
                {
                    continue;
                }
                if (first)
                {
                    content.AddHeading(title, 0);
                    first = false;
                }
                else
                {
                    content.AddText(title);
                }
            }

            if (info != null)
            {
                string[] values = { info.ScannerName, info.SerialNumber, info.PlugInName, info.ConfigFileName, info.WindowsFileName, info.FileVersion, info.FirmwareVersion, info.FileModifyDate, info.FilePrintDate };
                List<string> shown = new List<string>();
                List<string[]> rows = new List<string[]>();
                for (int i = 0; i < values.Length; i++)
                {
                    // A value equal to one already shown is skipped. If the configuration and file
                    // names are the same, only the "Configuration" row appears.
                    if (!string.IsNullOrEmpty(values[i]) && !shown.Contains(values[i]))
                    {
                        shown.Add(values[i]);
                        rows.Add(new[] { infoLabels[i], values[i] });
                    }
                }
                content.AddTable(rows, false, 1, 3);
            }

            // The subclass body goes between the header table and the notes.
            AddBody(content);

            if (info != null && !string.IsNullOrEmpty(info.Notes))
            {
                content.AddHeading("Notes", 1);
                content.AddText(info.Notes);
            }
            return content;
        }

        public void SaveRTFReport(string fileName)
        {
            RtfWriter.Save(fileName, BuildContent());
        }

        /// <summary>
        /// Writes rows as CSV; the first row is the title row, written only if asked.
        /// </summary>
        protected static void SaveCsv(string fileName, List<string[]> rows, bool titleRow)
        {
            StringBuilder csv = new StringBuilder();
            // Starting at 1 skips rows[0], so callers must put the title row first.
            for (int i = titleRow ? 0 : 1; i < rows.Count; i++)
            {
                csv.AppendLine(string.Join(",", Array.ConvertAll(rows[i], CsvField)));
            }
            // Encoding.UTF8 writes a byte order mark at the start of the file.
            File.WriteAllText(fileName, csv.ToString(), Encoding.UTF8);
        }

        private static string CsvField(string field)
        {
            field = field ?? "";
            // Fields containing a comma, a quote or a line break are quoted, with inner quotes
            // doubled: a"b becomes "a""b". Null becomes an empty field.
            return field.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? field : "\"" + field.Replace("\"", "\"\"") + "\"";
        }

        #region WPF output

        public FixedDocument GenerateFixedDocumentReport()
        {
            // Without summary info, neither the scanner picture nor the footer picture is shown.
            return FixedDocumentBuilder.Build(BuildContent(), resources.LogoBitmap, info == null ? null : info.ScannerBitmap, info == null ? null : info.FooterBitmap);
        }

        public void PrintReport()
        {
            PrintDialog dialog = new PrintDialog();
            // ShowDialog returns a nullable bool, and only true prints; the class name is the
            // job's name.
            if (dialog.ShowDialog() == true)
            {
                dialog.PrintDocument(GenerateFixedDocumentReport().DocumentPaginator, GetType().Name);
            }
        }

        public void SaveXPSReport(string fileName)
        {
            // The old file is removed first so that the XPS package starts empty; deleting a file
            // that does not exist is not an error.
            File.Delete(fileName);
            using (XpsDocument document = new XpsDocument(fileName, FileAccess.ReadWrite))
            {
                XpsDocument.CreateXpsDocumentWriter(document).Write(GenerateFixedDocumentReport());
            }
        }

        #endregion
    }
}
