/*
 * Outcome of a web service query: it timed out or it completed.
 */
using System;

namespace NGWebServiceManager
{
    public enum WebServiceQueryStatus
    {
        TimedOut,
        WebServiceQueryCompleted
    }
}
