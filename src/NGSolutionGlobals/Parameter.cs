using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class Parameter
    {
        public string AbsolutePath { get; set; }

        public ParameterValue CurrentValue { get; set; }

        public string DataType { get; set; }

        public ParameterValue DefaultValue { get; set; }

        public string ID { get; set; }

        public bool IsRealParameter { get; set; }

        public Dictionary<string, ParameterValue> ParaValues { get; set; } = new Dictionary<string, ParameterValue>();

        public string Permission { get; set; }

        /// <summary>
        /// Sets the current value; a value that the parameter lists takes its caption from that list.
        /// The current value is always an object of its own, as callers change it in place.
        /// </summary>
        public void SetCurrentValue(string value)
        {
            if (ParaValues != null && value != null && ParaValues.ContainsKey(value))
            {
                CurrentValue = new ParameterValue(ParaValues[value].Caption, value);
            }
            else
            {
                CurrentValue = new ParameterValue(value, value);
            }
        }

        public void SetCurrentValue(ParameterValue value)
        {
            CurrentValue = new ParameterValue(value.Caption, value.Value);
        }

        public string Title { get; set; }

        public string UIType { get; set; }

        public string ValueType { get; set; }

        public string Name { get; set; }

        public int SpinnerMax { get; set; }

        public int SpinnerMin { get; set; }

        public int SpinnerStep { get; set; }
    }
}
