/*
 * Progress of a download list: amount completed against package size, estimated time left, item
 * number and progress count.
 */
using System;

namespace NGWebServiceManager
{
    public class DownloadListProgressEventArgs : EventArgs
    {
        public long DownloadCompleted { get; set; }

        public TimeSpan EstimatedTimeLeft { get; set; }

        public long PackageSize { get; set; }

        public int downloadListProgressWebItemNumber { get; set; }

        public int downloadListProgressprogressCount { get; set; }
    }
}
