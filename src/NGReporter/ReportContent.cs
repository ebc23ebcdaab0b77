using System.Collections.Generic;

namespace NGReporter
{
    internal enum BlockKind
    {
        Heading,
        Text,
        Table,
        Barcode,
        Image,
        PageBreak
    }

    /// <summary>
    /// One piece of a report: a heading, a line of text, a table, a barcode, a picture or a page break.
    /// </summary>
    internal class ReportBlock
    {
        public BlockKind Kind { get; set; }

        public string Text { get; set; }

        public int Level { get; set; }

        public List<string[]> Rows { get; set; }

        public double[] Widths { get; set; }

        public bool Header { get; set; }

        public PrintedBarcode Barcode { get; set; }

        public object Image { get; set; }

        public double Indent { get; set; }
    }

    /// <summary>
    /// What a report prints, independent of the output: the page and its blocks.
    /// Lengths are in hundredths of an inch, as the report margins are.
    /// </summary>
    internal class ReportContent
    {
        public ReportContent()
        {
            Blocks = new List<ReportBlock>();
            Footer = new List<string>();
        }

        public List<ReportBlock> Blocks { get; private set; }

        public List<string> Footer { get; private set; }

        public double PageWidth { get; set; }

        public double PageHeight { get; set; }

        public double LeftMargin { get; set; }

        public double RightMargin { get; set; }

        public double TopMargin { get; set; }

        public double BottomMargin { get; set; }

        public bool Landscape { get; set; }

        public double PrintableWidth
        {
            get { return PageWidth - LeftMargin - RightMargin; }
        }

        public void AddHeading(string text, int level)
        {
            Blocks.Add(new ReportBlock { Kind = BlockKind.Heading, Text = text, Level = level });
        }

        public void AddText(string text)
        {
            Blocks.Add(new ReportBlock { Kind = BlockKind.Text, Text = text });
        }

        /// <summary>
        /// Adds a table, whose first row is a header if asked; widths are the columns' shares of the line.
        /// </summary>
        public void AddTable(List<string[]> rows, bool header, params double[] widths)
        {
            Blocks.Add(new ReportBlock { Kind = BlockKind.Table, Rows = rows, Header = header, Widths = widths });
        }

        public void AddBarcode(PrintedBarcode barcode, string caption, double indent)
        {
            Blocks.Add(new ReportBlock { Kind = BlockKind.Barcode, Barcode = barcode, Text = caption, Indent = indent });
        }

        public void AddImage(object image, string caption)
        {
            Blocks.Add(new ReportBlock { Kind = BlockKind.Image, Image = image, Text = caption });
        }

        public void AddPageBreak()
        {
            Blocks.Add(new ReportBlock { Kind = BlockKind.PageBreak });
        }
    }
}
