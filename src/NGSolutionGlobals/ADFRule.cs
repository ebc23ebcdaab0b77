/*
 * An ADF rule is a named, ordered list of actions, and rules sort by name. IsValid needs at least
 * one action, FitsBuffer still true, and action bytes within GlobalData.ActionMemChunkSize.
 * ADFParaCat.MemoryRefresh sets FitsBuffer from the rules placed before this one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NGSolutionGlobals
{
    public class ADFRule : IComparable<ADFRule>
    {
        public ADFRule(ref ADFGlobalData globalData, bool isSavedToLibrary)
        {
            GlobalData = globalData;
            IsSavedToLibrary = isSavedToLibrary;
        }

        internal ADFGlobalData GlobalData { get; }

        /// <summary>
        /// False when the rules before it fill the scanner's ADF buffer (ADFParaCat.MemoryRefresh)
        /// </summary>
        internal bool FitsBuffer { get; set; } = true;

        /// <summary>
        /// Each action takes one byte, or two if it sends a key. For example, three actions of
        /// which one sends a key give 4.
        /// </summary>
        internal int ActionBytes
        {
            get { return ADFActions.Sum(a => a.Size); }
        }

        public List<ADFAction> ADFActions { get; set; } = new List<ADFAction>();

        public bool IsSavedToLibrary { get; set; }

        public bool IsValid
        {
            get { return ADFActions.Count > 0 && FitsBuffer && ActionBytes <= GlobalData.ActionMemChunkSize; }
        }

        public string Name { get; set; }

        public ADFRule Clone()
        {
            ADFRule rule = (ADFRule)MemberwiseClone();
            // Clones the action list and each action, so edits to the copy leave this rule alone;
            // GlobalData stays shared.
            rule.ADFActions = ADFActions.Select(a => a.Clone()).ToList();
            return rule;
        }

        public void EditAction(int index, ADFAction action)
        {
            ADFActions[index] = action;
        }

        public int CompareTo(ADFRule other)
        {
            // Orders names culture-aware; a null Name sorts before any other name.
            return string.Compare(Name, other.Name, StringComparison.CurrentCulture);
        }
    }
}
