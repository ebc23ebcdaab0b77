/*
 * Carries one download progress report: a progress count, the number of the web item being
 * downloaded, the estimated time left, and the amount completed against the package size. All five
 * values are set once in the constructor and are read-only afterwards.
 */
using System;

namespace NGSolutionGlobals
{
    public class WebDownloadProgressEventArgs : EventArgs
    {
        public WebDownloadProgressEventArgs(int progressCount, int webItemNumber, TimeSpan estimatedTimeLeft, long downloadCompleted, long packageSize)
        {
            ProgressCount = progressCount;
            WebItemNumber = webItemNumber;
            EstimatedTimeLeft = estimatedTimeLeft;
            DownloadCompleted = downloadCompleted;
            PackageSize = packageSize;
        }

        public int ProgressCount { get; private set; }

        public int WebItemNumber { get; private set; }

        public TimeSpan EstimatedTimeLeft { get; private set; }

        public long DownloadCompleted { get; private set; }

        public long PackageSize { get; private set; }
    }
}
