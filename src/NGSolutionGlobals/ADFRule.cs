using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class ADFRule
    {
        public ADFRule(ref ADFGlobalData globalData, bool isSavedToLibrary)
        {
        }

        public List<ADFAction> ADFActions { get; set; }

        public ADFRule Clone()
        {
            throw new NotImplementedException();
        }

        public void EditAction(int index, ADFAction action)
        {
            throw new NotImplementedException();
        }

        public bool IsSavedToLibrary { get; set; }

        public bool IsValid { get; set; }

        public string Name { get; set; }
    }
}
