/*
 * Event data naming a file, its type and its IO status; the constructor sets all three once, and
 * other code can only read them.
 */
using System;

namespace NGSolutionGlobals
{
    public class FileClickedEventArgs : EventArgs
    {
        public FileClickedEventArgs(string filename, GlobalEnumerations.FileTypes fileType, GlobalEnumerations.IOReturnCodes fileStatus)
        {
            Filename = filename;
            FileType = fileType;
            FileStatus = fileStatus;
        }

        public string Filename { get; private set; }

        public GlobalEnumerations.FileTypes FileType { get; private set; }

        public GlobalEnumerations.IOReturnCodes FileStatus { get; private set; }
    }
}
