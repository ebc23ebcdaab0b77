/*
 * Describes one field of a UDI parsing rule: its category, type, value and index, plus a modifier
 * and a separator that are fields themselves, and an optional pause. ShallowCopy duplicates a
 * field for reuse.
 */
namespace NGSolutionGlobals
{
    public class UDIParsingField
    {
        public GlobalEnumerations.UDIFieldCategory FieldCategory { get; set; }

        public UDIParsingField FieldModifier { get; set; }

        public GlobalEnumerations.UDIFieldType FieldType { get; set; }

        public string FieldValue { get; set; }

        public int Index { get; set; }

        public UDIPauseSeperator PauseSeperator { get; set; }

        public UDIParsingField Seperator { get; set; }

        /// <summary>A copy that shares modifier and separator; the pause interval is its own.</summary>
        public UDIParsingField ShallowCopy()
        {
            UDIParsingField copy = (UDIParsingField)MemberwiseClone();
            // The new pause gets only CurrentValue from the original; a field without a pause
            // keeps null in the copy.
            if (PauseSeperator != null)
            {
                copy.PauseSeperator = new UDIPauseSeperator { CurrentValue = PauseSeperator.CurrentValue };
            }
            return copy;
        }
    }
}
