/*
 * A protocol identified only by its ID string.
 */
using System;

namespace NGSolutionGlobals
{
    public class Protocol
    {
        public string ID { get; set; }
    }
}
