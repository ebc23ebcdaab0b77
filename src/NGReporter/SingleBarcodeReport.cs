/*
 * Builds a sheet with one barcode or image and offers helpers that read the reporter's data file.
 * InitSingleBarcodeReport clears what a previous sheet set. AddBody then prints an optional
 * profile caption followed by either the given image or BarcodeData as Code 128, sized through Fit
 * against the printable width and centred. LoadFixedReportReport builds a separate checklist
 * document that copies this sheet's margins, paper, orientation, hyperlink and logo.
 */
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using NGSolutionGlobals;
using ZXing;

namespace NGReporter
{
    /// <summary>
    /// A sheet of one barcode (pairing, host mode, defaults, trigger…) or of one given image, under the titles of its
    /// report type; its texts come from the reporter's data file.
    /// </summary>
    public class SingleBarcodeReport : BarcodeSheetReport
    {
        /// <summary>
        /// The height of a linear barcode in hundredths of an inch, which is three quarters of an
        /// inch.
        /// </summary>
        private const double BarcodeHeight = 75;

        private object _barcodeImage;

        public string BarcodeData { get; set; }

        public BitmapSource BarcodeImage
        {
            get { return (BitmapSource)_barcodeImage; }
            set { _barcodeImage = value; }
        }

        public BarcodeTypes BarcodeTypeSelection { get; set; }

        public string BluetoothProfileCaption { get; set; }

        public string Caption { get; set; }

        public void InitSingleBarcodeReport()
        {
            resources = new ResourceInfo();
            info = null;
            BarcodeData = null;
            _barcodeImage = null;
            // Every selection except Image prints BarcodeData as Code 128, so this reset undoes
            // only a previous Image selection.
            BarcodeTypeSelection = BarcodeTypes.CODE128B;
            BluetoothProfileCaption = null;
            Caption = null;
            SetMilSize(0);
        }

        /// <summary>
        /// A text of the reporter's data file, by its path under /reporter/resources.
        /// </summary>
        public string GetReportResource(string resourcePath)
        {
            return ReporterData.Resource(resourcePath);
        }

        public void LoadReportResources(GlobalEnumerations.ReportTypes reportType, ref ResourceInfo resourceInfo)
        {
            // Only the titles are filled; the footer lines, hyperlink and logo of resourceInfo are
            // left as they were.
            resourceInfo.title = ReporterData.Titles(reportType.ToString());
        }

        private protected override void AddBody(ReportContent content)
        {
            if (!string.IsNullOrEmpty(BluetoothProfileCaption))
            {
                content.AddText(BluetoothProfileCaption);
            }
            // With captions turned off, the barcode or image prints without its caption, but
            // BluetoothProfileCaption is still printed.
            string caption = IncludeCaptions ? Caption : null;
            if (BarcodeTypeSelection == BarcodeTypes.Image)
            {
                if (_barcodeImage != null)
                {
                    content.AddImage(_barcodeImage, caption);
                }
            }
            else if (!string.IsNullOrEmpty(BarcodeData))
            {
                PrintedBarcode barcode = Fit(BarcodeData, BarcodeFormat.CODE_128, MilSize(10), BarcodeHeight, content.PrintableWidth);
                // The indent centres the barcode. For example, a barcode 300 wide on a printable
                // width of 750 is indented by 225.
                content.AddBarcode(barcode, caption, (content.PrintableWidth - barcode.Width) / 2);
            }
        }

        /// <summary>
        /// A fixed report such as a checklist: the titles and checklist items of its report type, on this sheet's page.
        /// </summary>
        public FixedDocumentSequence LoadFixedReportReport(GlobalEnumerations.ReportTypes reportType)
        {
            // The constructor's LoadResources call runs before the initializer copies these page
            // settings from this sheet.
            ChecklistReport checklist = new ChecklistReport(reportType.ToString())
            {
                LeftMargin = LeftMargin,
                RightMargin = RightMargin,
                TopMargin = TopMargin,
                BottomMargin = BottomMargin,
                PaperSizeIndex = PaperSizeIndex,
                PageOrientation = PageOrientation
            };
            // Only the hyperlink and the logo are taken from this sheet's resources.
            checklist.GetResourceInfo().Hyperlink = resources.Hyperlink;
            checklist.GetResourceInfo().LogoBitmap = resources.LogoBitmap;

            DocumentReference reference = new DocumentReference();
            reference.SetDocument(checklist.GenerateFixedDocumentReport());
            // The checklist's fixed document becomes the only reference of a new sequence.
            FixedDocumentSequence sequence = new FixedDocumentSequence();
            sequence.References.Add(reference);
            return sequence;
        }

        private class ChecklistReport : ReportBase
        {
            private readonly string report;

            public ChecklistReport(string report)
            {
                this.report = report;
                LoadResources(report);
            }

            private protected override void AddBody(ReportContent content)
            {
                foreach (string item in ReporterData.Texts(report, "item"))
                {
                    // Each checklist item is printed as its own line, starting with an empty box
                    // made of brackets.
                    content.AddText("[  ]  " + item);
                }
            }
        }
    }
}
