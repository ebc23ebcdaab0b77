/*
 * Pairs a display caption with a string value; the two-argument constructor takes the caption
 * first and the value second.
 */
using System;

namespace NGSolutionGlobals
{
    public class ParameterValue
    {
        public ParameterValue()
        {
        }

        public ParameterValue(string caption, string value)
        {
            Value = value;
            Caption = caption;
        }

        public string Caption { get; set; }

        public string Value { get; set; }
    }
}
