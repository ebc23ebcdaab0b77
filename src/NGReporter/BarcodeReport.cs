using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NGSolutionGlobals;
using ZXing;

namespace NGReporter
{
    /// <summary>
    /// The programming barcodes of a configuration: scanned in order, they set the scanner's parameters.
    /// Each barcode holds parameter records (see Record) up to the length its barcode type allows.
    /// </summary>
    public class BarcodeReport : BarcodeSheetReport
    {
        /// <summary>
        /// Parallel to barcodeFormats: the same index picks the name and the format.
        /// </summary>
        private static readonly string[] barcodeTypes = { "Code 128", "Code 128 Concatenated", "PDF417", "Data Matrix" };
        /// <summary>
        /// Both Code 128 entries print the same symbology and differ only in the length limit
        /// chosen in AddParameterBarcodes.
        /// </summary>
        private static readonly BarcodeFormat[] barcodeFormats = { BarcodeFormat.CODE_128, BarcodeFormat.CODE_128, BarcodeFormat.PDF_417, BarcodeFormat.DATA_MATRIX };
        private static readonly int[] barcodesPerPage = { 1, 2, 4, 6, 8, 10, 12, 14, 16 };

        // caption and data of each barcode, in print order
        private readonly List<string[]> programming = new List<string[]>();
        private bool imageGeneration;

        public BarcodeReport()
        {
            AppendLastParamBarcodes = new List<string>();
            Max1DChars = 20;
            Max1DConcatChars = 20;
            MaxPDFChars = 1700;
            MaxDataMatrixChars = 1500;
            BarcodesPerPage = 6;
        }

        public bool ADFEraseAllRulesEnabled { get; set; }

        public List<string> AppendLastParamBarcodes { get; set; }

        public int BarcodeHeight { get; set; }

        public int BarcodeType { get; set; }

        public int BarcodesPerPage { get; set; }

        public bool CableConnectionReport { get; set; }

        public int DefaultMilSize { get; set; }

        public GlobalEnumerations.BarcodeProgrammingDefaultTypes DefaultType { get; set; }

        public bool DiagonalLayout { get; set; }

        public bool DisplayEnableDisableParamBarcodes { get; set; }

        public bool FirstBarcodeEnableReading { get; set; }

        public bool ImageSettingsReport { get; set; }

        public bool LastBarcodeDisableReading { get; set; }

        public int Max1DChars { get; set; }

        public int Max1DConcatChars { get; set; }

        public Dictionary<string, int> MaxBarcodeHeights { get; set; }

        public Dictionary<string, int> MaxBarcodeMilSizes { get; set; }

        public int MaxDataMatrixChars { get; set; }

        public int MaxPDFChars { get; set; }

        public bool OnlyChangedParams { get; set; }

        public bool StartsWithSetDefaults { get; set; }

        public void InitBarcodeReport()
        {
            LoadResources("BarcodeReport");
            programming.Clear();
        }

        /// <summary>
        /// With image generation on, SetBarcodeInfo also writes each barcode as a PNG file into the temp
        /// folder 123Scan2BarcodeImages (which mailing the barcodes attaches).
        /// </summary>
        public void EnableBarcodeImageGeneration(bool enable)
        {
            imageGeneration = enable;
        }

        public List<string> GetBarcodeTypes()
        {
            return new List<string>(barcodeTypes);
        }

        public Dictionary<string, string> GetBarcodesPerPageList()
        {
            Dictionary<string, string> list = new Dictionary<string, string>();
            for (int i = 0; i < barcodesPerPage.Length; i++)
            {
                // Keys are the index as text, values the count, e.g. "3" maps to "6".
                list.Add(i.ToString(), barcodesPerPage[i].ToString());
            }
            return list;
        }

        /// <summary>
        /// How many barcodes a page holds: rows of at least 0.45 in below two inches of margins, header and footer.
        /// </summary>
        public void GetMaxBarcodesPerPage(int paperSizeIndex, int pageOrientation, ref int maxBarcodesPerPage)
        {
            double width, height;
            GetPageSize(paperSizeIndex, pageOrientation, out width, out height);
            // Sizes are in hundredths of an inch. Example: Letter portrait gives (1100 - 200) / 45
            // = 20, landscape (850 - 200) / 45 = 14.
            maxBarcodesPerPage = (int)((height - 200) / 45);
        }

        /// <summary>
        /// Builds the barcodes for the scanner's configuration in the barcode type of the given index (see GetBarcodeTypes).
        /// </summary>
        public void SetBarcodeInfo(Scanner scanner, int reportType)
        {
            BarcodeType = reportType;
            programming.Clear();
            // The list is in scanning order: enable-param-scanning must come before the barcodes
            // it lets the scanner accept, and disable-param-scanning comes after all of them.
            if (DisplayEnableDisableParamBarcodes && FirstBarcodeEnableReading)
            {
                AddSpecialBarcode("enable-param-scanning");
            }
            if (StartsWithSetDefaults)
            {
                AddSpecialBarcode(DefaultType == GlobalEnumerations.BarcodeProgrammingDefaultTypes.RestoreFromSFDD ? "restore-defaults" : "set-defaults");
            }
            if (ADFEraseAllRulesEnabled)
            {
                AddSpecialBarcode("erase-adf-rules");
            }
            AddParameterBarcodes(scanner);
            if (DisplayEnableDisableParamBarcodes && LastBarcodeDisableReading)
            {
                AddSpecialBarcode("disable-param-scanning");
            }

            if (imageGeneration)
            {
                SaveBarcodeImages();
            }
        }

        private void AddSpecialBarcode(string name)
        {
            string caption;
            string data = ReporterData.Barcode(name, out caption);
            programming.Add(new[] { caption, data });
        }

        /// <summary>
        /// The configuration parameters to print (read-write ones; only the image settings, only the mandatory
        /// cable parameters, or only the changed ones if asked), those named in AppendLastParamBarcodes last,
        /// packed into as few barcodes as the barcode type's length allows.
        /// </summary>
        private void AddParameterBarcodes(Scanner scanner)
        {
            List<Parameter> parameters = new List<Parameter>();
            List<Parameter> last = new List<Parameter>();
            foreach (KeyValuePair<string, RawParameterGroup> group in scanner.RawParameterGroups)
            {
                if (ImageSettingsReport && group.Key != "IMAGING")
                {
                    continue;
                }
                foreach (Parameter parameter in group.Value.Parameters)
                {
                    bool mandatory = ParamBarcodes.MandatoryParams.Contains(parameter.ID);
                    bool changed = parameter.CurrentValue.Value != parameter.DefaultValue.Value;
                    // Only "R W P" parameters print. A cable report takes the mandatory ones
                    // alone; otherwise mandatory and changed ones always, and every other one
                    // unless OnlyChangedParams is set.
                    if (parameter.Permission == "R W P" && (CableConnectionReport ? mandatory : mandatory || changed || !OnlyChangedParams))
                    {
                        (AppendLastParamBarcodes.Contains(parameter.ID) ? last : parameters).Add(parameter);
                    }
                }
            }
            // Parameters named in AppendLastParamBarcodes keep their relative order but come after
            // all the others.
            parameters.AddRange(last);

            int max = new[] { Max1DChars, Max1DConcatChars, MaxPDFChars, MaxDataMatrixChars }[TypeIndex];
            // A limit below 1 means no limit.
            if (max < 1)
            {
                max = int.MaxValue;
            }
            string data = "";
            List<string> titles = new List<string>();
            foreach (Parameter parameter in parameters)
            {
                string record = Record(parameter);
                // A new barcode starts only when the current one holds something; a first record
                // that is too long goes in whole and is split below.
                if (data.Length > 0 && data.Length + record.Length > max)
                {
                    programming.Add(new[] { string.Join(", ", titles), data });
                    data = "";
                    titles.Clear();
                }
                data += record;
                titles.Add(parameter.Title);
                // a record longer than one barcode continues in the next
                while (data.Length > max)
                {
                    // Every piece carries the same titles. Example: with max 20, a 28-character
                    // record gives a 20-character barcode, and the remaining 8 characters stay to
                    // be joined by the next records.
                    programming.Add(new[] { string.Join(", ", titles), data.Substring(0, max) });
                    data = data.Substring(max);
                }
            }
            if (data.Length > 0)
            {
                programming.Add(new[] { string.Join(", ", titles), data });
            }
        }

        private int TypeIndex
        {
            // An out-of-range type falls back to index 0, Code 128.
            get { return BarcodeType >= 0 && BarcodeType < barcodeFormats.Length ? BarcodeType : 0; }
        }

        /// <summary>
        /// A parameter as a programming barcode carries it: the parameter ID and the length of its value in bytes,
        /// four hex digits each, then the value's bytes in hex.
        /// </summary>
        private static string Record(Parameter parameter)
        {
            byte[] value = ValueBytes(parameter);
            // The ID must parse as a decimal int or int.Parse throws. X4 sets only a minimum, so
            // values above 0xFFFF print more digits. Example: ID 138 with the byte 0x01 gives
            // "008A000101".
            return int.Parse(parameter.ID).ToString("X4") + value.Length.ToString("X4") + BitConverter.ToString(value).Replace("-", "");
        }

        /// <summary>
        /// A value's bytes: hex bytes ("0x01 0x02") as written; a number big-endian in the width of its value type
        /// (W, I: 2 bytes; D, L: 4; else as few as it needs); any other text as ASCII.
        /// </summary>
        private static byte[] ValueBytes(Parameter parameter)
        {
            string value = parameter.CurrentValue.Value.Trim();
            string[] tokens = value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            long number;
            if (tokens.Length > 0 && tokens.All(token => token.StartsWith("0x", StringComparison.OrdinalIgnoreCase)))
            {
                // Several hex tokens, or one token of type A, are raw bytes; Convert.ToByte throws
                // on a token above 0xFF.
                if (tokens.Length > 1 || parameter.ValueType == "A")
                {
                    return tokens.Select(token => Convert.ToByte(token.Substring(2), 16)).ToArray();
                }
                number = Convert.ToInt64(tokens[0].Substring(2), 16);
            }
            else if (!long.TryParse(value, out number))
            {
                // Characters outside ASCII are written as '?'.
                return Encoding.ASCII.GetBytes(value);
            }

            int size;
            switch (parameter.ValueType)
            {
                case "W":
                case "I":
                    size = 2;
                    break;
                case "D":
                case "L":
                    size = 4;
                    break;
                default:
                    // Example: 300 takes two bytes, 01 2C.
                    size = number > 0xFFFF ? 4 : number > 0xFF ? 2 : 1;
                    break;
            }
            byte[] bytes = new byte[size];
            for (int i = 0; i < size; i++)
            {
                // Big-endian; bytes above the width are dropped. Example: type W with 70000
                // (0x11170) gives 11 70.
                bytes[size - 1 - i] = (byte)(number >> (8 * i));
            }
            return bytes;
        }

        private void SaveBarcodeImages()
        {
            // The folder is emptied first, so no images are left from an earlier run.
            string folder = Path.GetTempPath() + "123Scan2BarcodeImages";
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            Directory.CreateDirectory(folder);
            int count = 0;
            // BuildContent runs AddBody again; the files are numbered from 001 in print order.
            foreach (ReportBlock block in BuildContent().Blocks.Where(block => block.Kind == BlockKind.Barcode))
            {
                File.WriteAllBytes(Path.Combine(folder, "Barcode" + (++count).ToString("D3") + ".png"), block.Barcode.ToPng());
            }
        }

        /// <summary>
        /// BarcodesPerPage barcodes a page, in the chosen size within the configured limits; with the diagonal
        /// layout every second barcode goes to the right edge, so that neighbours are not read together.
        /// </summary>
        private protected override void AddBody(ReportContent content)
        {
            bool landscape = PageOrientation == (int)ReportOrientation.LANDSCAPE;
            // At least 1, so the modulo below never divides by zero.
            int perPage = Math.Max(1, BarcodesPerPage);

            int limit;
            double mil = MilSize(DefaultMilSize > 0 ? DefaultMilSize : 10);
            string milKey = !landscape ? "default" : perPage == 1 ? "landscapeOneBarcode" : "landscape";
            if (MaxBarcodeMilSizes != null && MaxBarcodeMilSizes.TryGetValue(milKey, out limit) && limit > 0)
            {
                mil = Math.Min(mil, limit);
            }
            double height = BarcodeHeight > 0 ? BarcodeHeight : 100;
            // Example: 6 per page in landscape tries "6L" first and then "6".
            if (MaxBarcodeHeights != null && (MaxBarcodeHeights.TryGetValue(perPage + (landscape ? "L" : ""), out limit) || MaxBarcodeHeights.TryGetValue(perPage.ToString(), out limit)))
            {
                height = Math.Min(height, limit);
            }

            for (int i = 0; i < programming.Count; i++)
            {
                // A page break comes before every perPage-th barcode, the first excepted.
                if (i > 0 && i % perPage == 0)
                {
                    content.AddPageBreak();
                }
                PrintedBarcode barcode = Fit(programming[i][1], barcodeFormats[TypeIndex], mil, height, content.PrintableWidth);
                double indent = DiagonalLayout && i % 2 == 1 ? content.PrintableWidth - barcode.Width : 0;
                // Example caption: "3/12  " followed by that barcode's parameter titles.
                content.AddBarcode(barcode, IncludeCaptions ? (i + 1) + "/" + programming.Count + "  " + programming[i][0] : null, indent);
            }
        }
    }
}
