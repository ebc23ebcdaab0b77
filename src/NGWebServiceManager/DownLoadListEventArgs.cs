/*
 * Carries a download list's stage and the URLs reported as invalid.
 */
using System;
using System.Collections.Generic;

namespace NGWebServiceManager
{
    public class DownLoadListEventArgs : EventArgs
    {
        public List<string> InvalidUrls { get; set; }

        public DownloadStage downloadListStatus { get; set; }
    }
}
