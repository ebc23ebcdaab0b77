using System;

namespace NGSolutionGlobals
{
    public class UDIParsingField
    {
        public int FieldCategory { get; set; }

        public UDIParsingField FieldModifier { get; set; }

        public GlobalEnumerations.UDIFieldType FieldType { get; set; }

        public string FieldValue { get; set; }

        public int Index { get; set; }

        public UDIPauseSeperator PauseSeperator { get; set; }

        public UDIParsingField Seperator { get; set; }

        public UDIParsingField ShallowCopy()
        {
            throw new NotImplementedException();
        }
    }
}
