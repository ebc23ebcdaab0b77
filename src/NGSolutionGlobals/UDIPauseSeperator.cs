/*
 * Holds one integer value; UDI fields use it as their pause setting.
 */
namespace NGSolutionGlobals
{
    public class UDIPauseSeperator
    {
        public int CurrentValue { get; set; }
    }
}
