using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    /// <summary>
    /// A capability a plug-in names: its attributes, the capabilities it holds and its protocols.
    /// </summary>
    public class Capability
    {
        public List<object> Attributes { get; set; } = new List<object>();

        public List<object> Capabilities { get; set; } = new List<object>();

        public string ID { get; set; }

        public List<Protocol> Protocols { get; set; } = new List<Protocol>();
    }
}
