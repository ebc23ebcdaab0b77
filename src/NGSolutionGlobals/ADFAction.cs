using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class ADFAction
    {
        public int ADFValue { get; set; }

        public ADFAction Clone()
        {
            throw new NotImplementedException();
        }

        public Dictionary<int, ADFKeyCode> KeyCodeList { get; set; }

        public void SetCurrentValue(ADFKeyCode value)
        {
            throw new NotImplementedException();
        }
    }
}
