/*
 * Stores ADF actions keyed by their value.
 */
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class ADFActionLibrary
    {
        internal Dictionary<int, ADFAction> Actions { get; } = new Dictionary<int, ADFAction>();

        public ADFAction GetActionByADFValue(int adfValue)
        {
            // Returns a shallow clone, so setting its current key leaves the stored action
            // unchanged. An unknown value throws KeyNotFoundException.
            return Actions[adfValue].Clone();
        }
    }
}
