using System;

namespace NGSolutionGlobals
{
    public class ADFActionLibrary
    {
        public ADFAction GetActionByADFValue(int adfValue)
        {
            throw new NotImplementedException();
        }
    }
}
