using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class UDICommonFormats
    {
        public List<UDIParsingField> DateFormats { get; set; }

        public List<UDIParsingField> DateSeperators { get; set; }

        public List<UDIParsingField> GRAIFormats { get; set; }

        public List<UDIParsingField> FieldSeperators { get; set; }
    }
}
