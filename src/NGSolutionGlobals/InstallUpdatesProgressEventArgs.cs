using System;

namespace NGSolutionGlobals
{
    public class InstallUpdatesProgressEventArgs : EventArgs
    {
        public InstallUpdatesProgressEventArgs(int progressPercent, int itemIndex, string itemName, GlobalEnumerations.IOReturnCodes status)
        {
        }
    }
}
