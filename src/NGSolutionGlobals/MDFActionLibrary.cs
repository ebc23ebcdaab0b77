using System.Collections.Generic;
using System.Linq;

namespace NGSolutionGlobals
{
    /// <summary>
    /// The actions an MDF version offers; each rule gets an action of its own.
    /// </summary>
    public class MDFActionLibrary
    {
        private readonly List<MDFAction> _actions;

        public MDFActionLibrary(List<MDFAction> actions)
        {
            _actions = actions;
        }

        /// <summary>A new action of the given tag; an unknown tag gives an action without data type.</summary>
        public MDFAction GetActionByMDFValue(string mdfValue)
        {
            MDFAction action = _actions.FirstOrDefault(o => o.MDFTag == mdfValue);
            return action == null ? new MDFAction() : new MDFAction { MDFTag = action.MDFTag, DataType = action.DataType };
        }
    }
}
