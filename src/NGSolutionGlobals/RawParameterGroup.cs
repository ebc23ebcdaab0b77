using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    /// <summary>
    /// The parameters of one category of a scanner's parameter tree, flat.
    /// </summary>
    public class RawParameterGroup
    {
        public RawParameterGroup(string name, string title)
        {
            Title = title;
        }

        public bool ChangedByPS { get; set; }

        public List<Parameter> Parameters { get; set; } = new List<Parameter>();

        public string Title { get; set; }

        public int VariationFromDefault { get; set; }
    }
}
