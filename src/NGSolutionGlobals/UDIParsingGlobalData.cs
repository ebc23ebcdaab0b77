using System.Collections.Generic;

namespace NGSolutionGlobals
{
    /// <summary>
    /// One version of the UDI codec definition: its standards with their fields and the common formats.
    /// </summary>
    public class UDIParsingGlobalData : IUDIParsingGlobalData
    {
        public List<UDIStandard> UDIStandards { get; } = new List<UDIStandard>();

        public UDIVersionInfo UDIVersionInfo { get; set; }

        public UDICommonFormats CommonFormats { get; } = new UDICommonFormats();

        public bool IsDateFormattingSupported
        {
            get { return CommonFormats.DateFormats.Count > 0; }
        }

        public bool IsGRAIFormattingSupported
        {
            get { return CommonFormats.GRAIFormats.Count > 0; }
        }
    }
}
