/*
 * Event data carrying the return code of a finished web update, set once at construction and
 * read-only afterwards.
 */
using System;

namespace NGSolutionGlobals
{
    public class WebUpdateCompleteEventArgs : EventArgs
    {
        public WebUpdateCompleteEventArgs(GlobalEnumerations.WebUpdateCompleteReturnCodes returnCode)
        {
            ReturnCode = returnCode;
        }

        public GlobalEnumerations.WebUpdateCompleteReturnCodes ReturnCode { get; private set; }
    }
}
