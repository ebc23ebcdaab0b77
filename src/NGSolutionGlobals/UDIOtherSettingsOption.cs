/*
 * One selectable numeric option, with a flag for whether it is selected.
 */
namespace NGSolutionGlobals
{
    public class UDIOtherSettingsOption
    {
        public bool IsSelected { get; set; }

        public int Value { get; set; }
    }
}
