/*
 * Carries the query status reported when a web service query starts.
 */
using System;

namespace NGWebServiceManager
{
    public class WebServiceQueryStartedEventArgs : EventArgs
    {
        public WebServiceQueryStatus Status { get; set; }
    }
}
