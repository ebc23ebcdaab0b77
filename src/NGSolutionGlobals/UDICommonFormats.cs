/*
 * Lists the format choices shared by the UDI standards: date formats, date separators, GRAI
 * formats and field separators, each a list of parsing fields that starts empty.
 */
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class UDICommonFormats
    {
        public List<UDIParsingField> DateFormats { get; set; } = new List<UDIParsingField>();

        public List<UDIParsingField> DateSeperators { get; set; } = new List<UDIParsingField>();

        public List<UDIParsingField> GRAIFormats { get; set; } = new List<UDIParsingField>();

        public List<UDIParsingField> FieldSeperators { get; set; } = new List<UDIParsingField>();
    }
}
