using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class DLParsingParaCat
    {
        public DLParsingParaCat(Parameter parameter, DLParsingGlobalData globalData, int bufferSize)
        {
        }

        public bool IsDefault { get; set; }

        public GlobalEnumerations.DataFormattingSettings DLSetting { get; set; }

        public DLParsingGlobalData GlobalData { get; set; }

        public bool IsSupported { get; set; }

        public List<DLParsingRule> Rules { get; set; }
    }
}
