/*
 * Carries the URL found available and the query's completion status.
 */
using System;

namespace NGWebServiceManager
{
    public class URLAvailableEventArgs : EventArgs
    {
        public string AvailableURL { get; set; }

        public WebServiceQueryStatus URLAvailableStatus { get; set; }
    }
}
