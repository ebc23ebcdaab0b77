/*
 * Carries one progress report of an install: the percent, the item's index and name, and its IO
 * return code. The constructor sets each value once, and nothing checks their range.
 */
using System;

namespace NGSolutionGlobals
{
    public class InstallUpdatesProgressEventArgs : EventArgs
    {
        public InstallUpdatesProgressEventArgs(int progressPercent, int itemIndex, string itemName, GlobalEnumerations.IOReturnCodes status)
        {
            ProgressPercent = progressPercent;
            ItemIndex = itemIndex;
            ItemName = itemName;
            Status = status;
        }

        public int ProgressPercent { get; private set; }

        public int ItemIndex { get; private set; }

        public string ItemName { get; private set; }

        public GlobalEnumerations.IOReturnCodes Status { get; private set; }
    }
}
