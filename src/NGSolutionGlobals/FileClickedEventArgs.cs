using System;

namespace NGSolutionGlobals
{
    public class FileClickedEventArgs : EventArgs
    {
        public FileClickedEventArgs(string filename, GlobalEnumerations.FileTypes fileType, GlobalEnumerations.IOReturnCodes fileStatus)
        {
        }
    }
}
