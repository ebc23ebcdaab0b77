using System;

namespace NGSolutionGlobals
{
    public class MDFActionLibrary
    {
        public MDFAction GetActionByMDFValue(string mdfValue)
        {
            throw new NotImplementedException();
        }
    }
}
