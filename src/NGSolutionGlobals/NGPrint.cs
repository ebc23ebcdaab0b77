/*
 * Holds the settings of a print dialog and has no logic of its own: option lists with chosen
 * indexes, margins, orientation, flags for which barcodes and reports to print, and the WPF
 * document built for it. Nothing ties an index to its list, so a caller must check an index
 * against the list's count before using it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Documents;

namespace NGSolutionGlobals
{
    /// <summary>
    /// The choices of a print dialog (lists offered, indexes chosen, page and layout) and the document it shows.
    /// </summary>
    public class NGPrint
    {
        public bool BarcodeLayoutAllParameters { get; set; }

        public bool BarcodeLayoutCaptions { get; set; }

        public bool BarcodeLayoutDefaultParameters { get; set; }

        public bool BarcodeLayoutResetToDefaults { get; set; }

        public List<string> BarcodeTypeList { get; set; } = new List<string>();

        /// <summary>
        /// This is a byte, like PageSizeListIndex, so it holds only 0 to 255; the other index
        /// properties are int.
        /// </summary>
        public byte BarcodeTypeListIndex { get; set; }

        public List<string> BarcodeTypes { get; set; } = new List<string>();

        public List<string> BarcodesPerPageList { get; set; } = new List<string>();

        public int BarcodesPerPageListIndex { get; set; }

        public double BottomMargin { get; set; }

        public bool CableBasicReport { get; set; }

        public GlobalEnumerations.BarcodeProgrammingDefaultTypes DefaultType { get; set; }

        /// <summary>
        /// Kept as object and cast on read; only the typed setter writes it, so the cast always
        /// succeeds, and a null field reads as null.
        /// </summary>
        private object _document;
        public FixedDocument Document
        {
            get { return (FixedDocument)_document; }
            set { _document = value; }
        }

        private object _documentSequence;
        public FixedDocumentSequence DocumentSequence
        {
            get { return (FixedDocumentSequence)_documentSequence; }
            set { _documentSequence = value; }
        }

        public bool EraseAllRules { get; set; }

        public bool FirstEnableParamsBarcode { get; set; }

        public bool ImageSettingsReport { get; set; }

        public bool Landscape { get; set; }

        public bool LastDisableParamsBarcode { get; set; }

        public double LeftMargin { get; set; }

        public string MilSizeDesc { get; set; }

        public List<string> MilSizeList { get; set; } = new List<string>();

        public int MilSizeListIndex { get; set; }

        public List<string> PageSizeList { get; set; } = new List<string>();

        public byte PageSizeListIndex { get; set; }

        public string PairingBarcode { get; set; }

        public double RightMargin { get; set; }

        public double TopMargin { get; set; }
    }
}
