using System;

namespace NGSolutionGlobals
{
    public class CascadedModel
    {
    }
}
