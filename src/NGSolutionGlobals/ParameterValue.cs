using System;

namespace NGSolutionGlobals
{
    public class ParameterValue
    {
        public ParameterValue()
        {
        }

        public ParameterValue(string value, string caption)
        {
            Value = value;
            Caption = caption;
        }

        public string Caption { get; set; }

        public string Value { get; set; }
    }
}
