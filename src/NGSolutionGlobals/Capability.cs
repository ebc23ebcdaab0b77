using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class Capability
    {
        public List<object> Attributes { get; set; }

        public List<object> Capabilities { get; set; }

        public string ID { get; set; }

        public List<Protocol> Protocols { get; set; }
    }
}
