using System;

namespace NGSolutionGlobals
{
    public class OfflineCascadedModel
    {
        public object Item { get; set; }
    }
}
