/*
 * Declares a class with no fields, properties or methods.
 */
namespace NGSolutionGlobals
{
    public class MassUpgradeActivityData
    {
    }
}
