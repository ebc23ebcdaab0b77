/*
 * An ID and value pair of strings; inside this namespace the name hides System.Attribute.
 */
using System;

namespace NGSolutionGlobals
{
    public class Attribute
    {
        public string ID { get; set; }

        public string Value { get; set; }
    }
}
