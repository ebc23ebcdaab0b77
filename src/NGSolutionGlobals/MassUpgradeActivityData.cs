using System;

namespace NGSolutionGlobals
{
    public class MassUpgradeActivityData
    {
    }
}
