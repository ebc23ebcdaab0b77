/*
 * Turns a ReportContent into a WPF FixedDocument. Build converts the content's
 * hundredths-of-an-inch lengths to WPF units and puts the optional logo and scanner picture at the
 * top of the first page. It then walks the blocks in order: Elements turns each block into one or
 * more elements, and Place stacks them down the page, with a new page begun at a page-break block
 * or when an element would reach the footer zone. Footers are added only after every page exists,
 * because each one shows the total page count. Last, each page is laid out and wrapped in a
 * PageContent.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace NGReporter
{
    /// <summary>
    /// Lays report content out on WPF fixed pages: the logo and scanner picture head the first page, the blocks flow
    /// down the printable area onto as many pages as they need, and every page carries the footer and its number.
    /// </summary>
    internal static class FixedDocumentBuilder
    {
        /// <summary>
        /// Converts hundredths of an inch to WPF units of 1/96 inch: 100 hundredths is one inch, or
        /// 96 units. Letter width 850 becomes 816.
        /// </summary>
        private const double Dips = 0.96;
        /// <summary>
        /// Space in WPF units left below the header and below each block.
        /// </summary>
        private const double Gap = 6;
        /// <summary>
        /// Room allowed for each footer line, in WPF units.
        /// </summary>
        private const double LineHeight = 14;

        public static FixedDocument Build(ReportContent content, BitmapSource logo, BitmapSource picture, BitmapSource footerPicture)
        {
            Size pageSize = new Size(content.PageWidth * Dips, content.PageHeight * Dips);
            double left = content.LeftMargin * Dips;
            double top = content.TopMargin * Dips;
            double width = content.PrintableWidth * Dips;
            // The top of the footer zone is what remains after the bottom margin, one line per
            // footer text plus one for the page number, and 30 more for a footer picture. For
            // Letter portrait with a 50 margin, two footer lines and no picture: 1056 - 48 - 3*14
            // = 966.
            double footerTop = pageSize.Height - content.BottomMargin * Dips - (content.Footer.Count + 1) * LineHeight - (footerPicture != null ? 30 : 0);

            List<FixedPage> pages = new List<FixedPage>();
            FixedPage page = NewPage(pages, pageSize);
            double y = top;

            if (logo != null || picture != null)
            {
                double headerHeight = 0;
                if (logo != null)
                {
                    // The logo is 48 units high at the left margin.
                    headerHeight = Place(page, Picture(logo, 48), left, y).Height;
                }
                if (picture != null)
                {
                    Image scanner = Picture(picture, 96);
                    // The picture is measured first so its width is known and it can be set flush
                    // with the right edge of the printable area.
                    scanner.Measure(new Size(width, double.PositiveInfinity));
                    headerHeight = System.Math.Max(headerHeight, Place(page, scanner, left + width - scanner.DesiredSize.Width, y).Height);
                }
                // Blocks start below the taller of the two pictures.
                y += headerHeight + Gap;
            }

            foreach (ReportBlock block in content.Blocks)
            {
                if (block.Kind == BlockKind.PageBreak)
                {
                    // A page break always opens a new page, even when the current page is still
                    // empty; the header pictures appear only on the first page.
                    page = NewPage(pages, pageSize);
                    y = top;
                    continue;
                }
                // The width shrinks by the block's indent so that indented content still ends at
                // the right margin.
                foreach (FrameworkElement element in Elements(block, width - block.Indent * Dips))
                {
                    element.Measure(new Size(width, double.PositiveInfinity));
                    // An element that would reach the footer zone moves to a new page. An element
                    // already at the top of a page stays where it is, so a very tall element does
                    // not open page after page. Table rows are separate elements, so a table can
                    // break between rows.
                    if (y + element.DesiredSize.Height > footerTop && y > top)
                    {
                        page = NewPage(pages, pageSize);
                        y = top;
                    }
                    y += Place(page, element, left + block.Indent * Dips, y).Height;
                }
                // The gap comes after each whole block, so the rows of a table stay flush with one
                // another.
                y += Gap;
            }

            for (int i = 0; i < pages.Count; i++)
            {
                double lineTop = footerTop;
                if (footerPicture != null)
                {
                    Place(pages[i], Picture(footerPicture, 24), left, lineTop);
                    lineTop += 30;
                }
                // A copy is used so the page-number line is not added to the shared footer list
                // once for every page.
                List<string> lines = new List<string>(content.Footer);
                lines.Add("Page " + (i + 1) + " of " + pages.Count);
                TextBlock footer = Text(string.Join("\n", lines), 10, false, width);
                footer.TextAlignment = TextAlignment.Center;
                Place(pages[i], footer, left, lineTop);
            }

            FixedDocument document = new FixedDocument();
            document.DocumentPaginator.PageSize = pageSize;
            foreach (FixedPage fixedPage in pages)
            {
                fixedPage.Measure(pageSize);
                // Each page is measured and arranged here so that its layout is complete before it
                // is printed or written as XPS.
                fixedPage.Arrange(new Rect(new Point(), pageSize));
                fixedPage.UpdateLayout();
                PageContent pageContent = new PageContent();
                ((IAddChild)pageContent).AddChild(fixedPage);
                document.Pages.Add(pageContent);
            }
            return document;
        }

        private static FixedPage NewPage(List<FixedPage> pages, Size size)
        {
            FixedPage page = new FixedPage { Width = size.Width, Height = size.Height };
            pages.Add(page);
            return page;
        }

        /// <summary>
        /// Puts an element on the page at (x, y) and returns its size.
        /// </summary>
        private static Size Place(FixedPage page, FrameworkElement element, double x, double y)
        {
            // The element is measured against the page width with unlimited height. Callers add
            // the returned height to y to find the next free position.
            element.Measure(new Size(page.Width, double.PositiveInfinity));
            FixedPage.SetLeft(element, x);
            FixedPage.SetTop(element, y);
            page.Children.Add(element);
            return element.DesiredSize;
        }

        private static IEnumerable<FrameworkElement> Elements(ReportBlock block, double width)
        {
            switch (block.Kind)
            {
                case BlockKind.Heading:
                    // Level 0 headings are 20 points, level 1 headings are 16, and deeper levels
                    // are 13, all bold.
                    yield return Text(block.Text, block.Level == 0 ? 20 : block.Level == 1 ? 16 : 13, true, width);
                    break;
                case BlockKind.Text:
                    yield return Text(block.Text, 12, false, width);
                    break;
                case BlockKind.Table:
                    for (int row = 0; row < block.Rows.Count; row++)
                    {
                        // Only row 0 is bold, and only when the block is marked as having a
                        // header.
                        yield return TableRow(block.Rows[row], block.Widths, block.Header && row == 0, width);
                    }
                    break;
                case BlockKind.Barcode:
                    yield return Captioned(BarcodeImage(block.Barcode), block.Text);
                    break;
                case BlockKind.Image:
                    // A height of zero or less becomes NaN, so the image sizes itself within the
                    // width limit and keeps its aspect ratio under Uniform stretch.
                    yield return Captioned(new Image { Source = (BitmapSource)block.Image, Stretch = Stretch.Uniform, MaxWidth = width, Height = block.Height > 0 ? block.Height * Dips : double.NaN }, block.Text);
                    break;
            }
        }

        /// <summary>
        /// A width of NaN lets the text size itself; table cells and captions use this.
        /// </summary>
        private static TextBlock Text(string text, double size, bool bold, double width)
        {
            return new TextBlock
            {
                Text = text,
                FontFamily = new FontFamily("Arial"),
                FontSize = size,
                FontWeight = bold ? FontWeights.Bold : FontWeights.Normal,
                TextWrapping = TextWrapping.Wrap,
                Width = width
            };
        }

        private static FrameworkElement TableRow(string[] cells, double[] widths, bool header, double width)
        {
            Grid row = new Grid { Width = width };
            for (int i = 0; i < cells.Length; i++)
            {
                // Star widths are proportional. Widths {1, 3} give the first column a quarter of
                // the row. Widths needs at least as many entries as the row has cells.
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(widths[i], GridUnitType.Star) });
                Border cell = new Border
                {
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(0.5),
                    Padding = new Thickness(3),
                    Child = Text(cells[i], 11, header, double.NaN)
                };
                Grid.SetColumn(cell, i);
                row.Children.Add(cell);
            }
            return row;
        }

        private static Image Picture(BitmapSource source, double height)
        {
            return new Image { Source = source, Height = height, Stretch = Stretch.Uniform };
        }

        /// <summary>
        /// The barcode at its printed size, its pixels scaled without smoothing.
        /// </summary>
        private static Image BarcodeImage(PrintedBarcode barcode)
        {
            // Gray8 uses one byte per pixel, so the stride equals PixelWidth. GetPixels must
            // supply PixelWidth * PixelHeight bytes.
            BitmapSource bitmap = BitmapSource.Create(barcode.PixelWidth, barcode.PixelHeight, 96, 96, PixelFormats.Gray8, null, barcode.GetPixels(), barcode.PixelWidth);
            Image image = new Image { Source = bitmap, Width = barcode.Width * Dips, Height = barcode.Height * Dips, Stretch = Stretch.Fill };
            RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.NearestNeighbor);
            return image;
        }

        private static FrameworkElement Captioned(FrameworkElement element, string caption)
        {
            StackPanel panel = new StackPanel();
            panel.Children.Add(element);
            // An empty or null caption adds nothing under the element.
            if (!string.IsNullOrEmpty(caption))
            {
                panel.Children.Add(Text(caption, 10, false, double.NaN));
            }
            return panel;
        }
    }
}
