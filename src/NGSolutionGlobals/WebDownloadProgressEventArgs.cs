using System;

namespace NGSolutionGlobals
{
    public class WebDownloadProgressEventArgs : EventArgs
    {
        public WebDownloadProgressEventArgs(int progressCount, int webItemNumber, TimeSpan estimatedTimeLeft, long downloadCompleted, long packageSize)
        {
        }
    }
}
