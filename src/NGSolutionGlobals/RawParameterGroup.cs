using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class RawParameterGroup
    {
        public RawParameterGroup(string name, string title)
        {
        }

        public bool ChangedByPS { get; set; }

        public List<Parameter> Parameters { get; set; }

        public string Title { get; set; }

        public int VariationFromDefault { get; set; }
    }
}
