/*
 * Event data for an error notification; it carries no fields.
 */
using System;

namespace NGWebServiceManager
{
    public class ErrorEventArgs : EventArgs
    {
    }
}
