/*
 * Holds one item's display data: its length, mode, time, type and type description as text, its
 * raw and output data, and an image object.
 */
using System;

namespace NGSolutionGlobals
{
    public class DataViewInfo
    {
        public object ImageData { get; set; }

        public string ItemLength { get; set; }

        public string ItemMode { get; set; }

        public string ItemTime { get; set; }

        public string ItemType { get; set; }

        public string ItemTypeDesc { get; set; }

        public string RawData { get; set; }

        public string SanDataOutput { get; set; }
    }
}
