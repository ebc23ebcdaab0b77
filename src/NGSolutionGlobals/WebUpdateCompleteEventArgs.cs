using System;

namespace NGSolutionGlobals
{
    public class WebUpdateCompleteEventArgs : EventArgs
    {
        public WebUpdateCompleteEventArgs(GlobalEnumerations.WebUpdateCompleteReturnCodes returnCode)
        {
        }
    }
}
