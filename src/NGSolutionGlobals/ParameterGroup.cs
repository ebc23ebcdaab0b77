/*
 * A named group of parameter items that can show a title; an item may itself hold a nested group,
 * so groups form a tree.
 */
using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class ParameterGroup
    {
        public List<ParameterItem> Items { get; set; } = new List<ParameterItem>();

        public string Name { get; set; }

        public bool ShowTitle { get; set; }

        public string Title { get; set; }

        public string UIType { get; set; }
    }
}
