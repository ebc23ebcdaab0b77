using System;

namespace NGSolutionGlobals
{
    public class WebDownloadStatusEventArgs : EventArgs
    {
        public WebDownloadStatusEventArgs(GlobalEnumerations.WebDownloadStates state)
        {
        }
    }
}
