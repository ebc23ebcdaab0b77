/*
 * One entry of a parameter tree: an untyped object tagged with its item type.
 */
using System;

namespace NGSolutionGlobals
{
    public class ParameterItem
    {
        public object Item { get; set; }

        public GlobalEnumerations.NGItemTypes ItemType { get; set; }
    }
}
