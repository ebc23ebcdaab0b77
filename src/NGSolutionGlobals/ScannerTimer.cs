/*
 * A class with no members; it carries no state or behaviour.
 */
namespace NGSolutionGlobals
{
    public class ScannerTimer
    {
    }
}
