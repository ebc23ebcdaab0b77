/*
 * Builds a report's RTF text in one pass and saves it as ASCII. Page size and margins come first,
 * then the footer, then each block in order, with sizes converted from hundredths of an inch to
 * twips. Tables split the printable width by their column shares. Barcodes are embedded as
 * hex-encoded PNG pictures with their caption below, and images get only their caption. Text goes
 * through Escape so that braces, backslashes, line breaks and non-ASCII characters are valid RTF
 * in an ASCII file.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace NGReporter
{
    /// <summary>
    /// Writes report content as an RTF document; a barcode becomes a PNG picture of its printed size.
    /// </summary>
    internal static class RtfWriter
    {
        public static void Save(string fileName, ReportContent content)
        {
            StringBuilder rtf = new StringBuilder();
            // The font table makes Arial font 0, the default; \fs20 is in half-points, so body
            // text is 10 points.
            rtf.Append(@"{\rtf1\ansi\deff0{\fonttbl{\f0\fswiss Arial;}}\fs20");
            rtf.AppendFormat(@"\paperw{0}\paperh{1}\margl{2}\margr{3}\margt{4}\margb{5}", Twips(content.PageWidth), Twips(content.PageHeight),
                Twips(content.LeftMargin), Twips(content.RightMargin), Twips(content.TopMargin), Twips(content.BottomMargin));
            // The header line is ended whether or not \landscape is written.
            rtf.AppendLine(content.Landscape ? @"\landscape" : "");
            if (content.Footer.Count > 0)
            {
                rtf.Append(@"{\footer\pard\qc\fs16 ").Append(Escape(string.Join("\n", content.Footer))).AppendLine(@"\par}");
            }

            foreach (ReportBlock block in content.Blocks)
            {
                switch (block.Kind)
                {
                    case BlockKind.Heading:
                        // Sizes are half-points: level 0 gives 16 pt, level 1 gives 13 pt and
                        // deeper levels 11 pt, and the size returns to 10 pt after the heading.
                        rtf.AppendFormat(@"\pard\sb120\sa60\b\fs{0} ", block.Level == 0 ? 32 : block.Level == 1 ? 26 : 22);
                        rtf.Append(Escape(block.Text)).AppendLine(@"\b0\fs20\par");
                        break;
                    case BlockKind.Text:
                        rtf.Append(@"\pard\sa60 ").Append(Escape(block.Text)).AppendLine(@"\par");
                        break;
                    case BlockKind.Table:
                        AppendTable(rtf, block, content.PrintableWidth);
                        break;
                    case BlockKind.Barcode:
                        AppendBarcode(rtf, block);
                        break;
                    case BlockKind.Image:
                        // a picture handed over as a WPF image is printed through the FixedDocument only
                        AppendCaption(rtf, block);
                        break;
                    case BlockKind.PageBreak:
                        rtf.AppendLine(@"\page");
                        break;
                }
            }
            rtf.Append("}");
            File.WriteAllText(fileName, rtf.ToString(), Encoding.ASCII);
        }

        private static void AppendTable(StringBuilder rtf, ReportBlock block, double width)
        {
            // Widths are relative shares. For example, shares 1, 4 and 2 on a printable width of
            // 700 put the cells' right edges at 100, 500 and 700 hundredths, which are 1440, 7200
            // and 10080 twips.
            double total = block.Widths.Sum();
            for (int row = 0; row < block.Rows.Count; row++)
            {
                // RTF needs the row and cell definitions repeated before every row.
                rtf.Append(@"\trowd\trgaph60");
                double right = 0;
                foreach (double share in block.Widths)
                {
                    right += width * share / total;
                    rtf.Append(@"\clbrdrt\brdrs\clbrdrl\brdrs\clbrdrb\brdrs\clbrdrr\brdrs\cellx").Append(Twips(right));
                }
                rtf.Append(@"\pard\intbl");
                foreach (string cell in block.Rows[row])
                {
                    // Only row 0 of a header table is bold, and each cell is its own group so the
                    // bold ends with the cell.
                    rtf.Append(block.Header && row == 0 ? @"{\b " : "{").Append(Escape(cell)).Append(@"}\cell ");
                }
                rtf.AppendLine(@"\row");
            }
            rtf.AppendLine(@"\pard\par");
        }

        private static void AppendBarcode(StringBuilder rtf, ReportBlock block)
        {
            PrintedBarcode barcode = block.Barcode;
            // picw and pich give the pixel size, while picwgoal and pichgoal give the printed size
            // in twips, so the picture prints at the barcode's physical size. The doubled braces
            // in the format string become literal braces.
            rtf.AppendFormat(@"\pard\li{0}\sb120{{\pict\pngblip\picw{1}\pich{2}\picwgoal{3}\pichgoal{4}", Twips(block.Indent),
                barcode.PixelWidth, barcode.PixelHeight, Twips(barcode.Width), Twips(barcode.Height)).AppendLine();
            byte[] png = barcode.ToPng();
            for (int i = 0; i < png.Length; i++)
            {
                rtf.Append(png[i].ToString("x2"));
                // The hex digits wrap every 64 bytes; RTF ignores line breaks inside picture data.
                if (i % 64 == 63)
                {
                    rtf.AppendLine();
                }
            }
            rtf.AppendLine(@"}\par");
            AppendCaption(rtf, block);
        }

        private static void AppendCaption(StringBuilder rtf, ReportBlock block)
        {
            if (!string.IsNullOrEmpty(block.Text))
            {
                rtf.Append(@"\pard\li").Append(Twips(block.Indent)).Append(@"\sa120\fs16 ").Append(Escape(block.Text)).AppendLine(@"\fs20\par");
            }
        }

        /// <summary>
        /// Hundredths of an inch in twips.
        /// </summary>
        private static int Twips(double hundredths)
        {
            // An inch is 1440 twips, so one hundredth is 14.4. For example, 850 hundredths become
            // 12240 twips.
            return (int)Math.Round(hundredths * 14.4);
        }

        private static string Escape(string text)
        {
            StringBuilder escaped = new StringBuilder();
            foreach (char c in text ?? "")
            {
                if (c == '\\' || c == '{' || c == '}')
                {
                    escaped.Append('\\').Append(c);
                }
                else if (c == '\n')
                {
                    escaped.Append(@"\line ");
                }
                else if (c > 127)
                {
                    escaped.Append(@"\u").Append((short)c).Append('?');
                }
                else if (c != '\r')
                {
                    // Reached only for ASCII characters other than \r, so a \r\n pair yields a
                    // single \line.
                    escaped.Append(c);
                }
            }
            return escaped.ToString();
        }
    }
}
