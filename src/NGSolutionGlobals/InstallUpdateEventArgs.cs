using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class InstallUpdateEventArgs : EventArgs
    {
        public InstallUpdateEventArgs(GlobalEnumerations.InstallStates state, GlobalEnumerations.WebUpdateFileTypes updateType, bool updateComplete, List<ScannerPlugInVersion> corruptedPluginList)
        {
        }
    }
}
