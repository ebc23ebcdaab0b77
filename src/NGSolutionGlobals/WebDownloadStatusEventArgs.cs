/*
 * Event data carrying one web download state, set once at construction and read-only afterwards.
 */
using System;

namespace NGSolutionGlobals
{
    public class WebDownloadStatusEventArgs : EventArgs
    {
        public WebDownloadStatusEventArgs(GlobalEnumerations.WebDownloadStates state)
        {
            State = state;
        }

        public GlobalEnumerations.WebDownloadStates State { get; private set; }
    }
}
