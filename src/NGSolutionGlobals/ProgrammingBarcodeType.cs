/*
 * Describes one programming barcode type: its ID, size, height and limits on characters and
 * barcodes per page.
 */
using System;

namespace NGSolutionGlobals
{
    public class ProgrammingBarcodeType
    {
        public int BarcodeHeight { get; set; }

        public string BarcodeID { get; set; }

        public int MILSize { get; set; }

        public int MaxBarcodesPerPage { get; set; }

        public int MaxCharLength { get; set; }
    }
}
