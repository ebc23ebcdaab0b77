/*
 * Carries the outcome of an install step to handlers: the state, the update type, whether the
 * update finished, and the plug-ins found corrupted. The constructor sets each value once; the
 * list is the caller's own object, not a copy, and may be null.
 */
using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class InstallUpdateEventArgs : EventArgs
    {
        public InstallUpdateEventArgs(GlobalEnumerations.InstallStates state, GlobalEnumerations.WebUpdateFileTypes updateType, bool updateComplete, List<ScannerPlugInVersion> corruptedPluginList)
        {
            State = state;
            UpdateType = updateType;
            UpdateComplete = updateComplete;
            CorruptedPluginList = corruptedPluginList;
        }

        public GlobalEnumerations.InstallStates State { get; private set; }

        public GlobalEnumerations.WebUpdateFileTypes UpdateType { get; private set; }

        public bool UpdateComplete { get; private set; }

        public List<ScannerPlugInVersion> CorruptedPluginList { get; private set; }
    }
}
