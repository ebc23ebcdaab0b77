/*
 * The stages a download list can report: cancelled, complete, failed or started.
 */
using System;

namespace NGWebServiceManager
{
    public enum DownloadStage
    {
        DownloadCancelled,
        DownloadComplete,
        DownloadFailed,
        DownloadStarted
    }
}
