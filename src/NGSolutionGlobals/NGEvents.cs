using System;
using NGApplicationManager;

namespace NGSolutionGlobals
{
    public class NGEvents
    {
        public static NGEvents GetManager()
        {
            throw new NotImplementedException();
        }

        public void TooManyScannerEntriesInRegistryEventRaiser()
        {
            throw new NotImplementedException();
        }

        public void CheckForUpdateCompleteEventRaiser(CheckForUpdatesCompleteEventArgs e)
        {
            throw new NotImplementedException();
        }

        public void WebDownloadEventRaiser(WebDownloadStatusEventArgs e)
        {
            throw new NotImplementedException();
        }

        public void WebDownloadProgessEventRaiser(WebDownloadProgressEventArgs e)
        {
            throw new NotImplementedException();
        }

        public void InstallUpdateEventRaiser(InstallUpdateEventArgs e)
        {
            throw new NotImplementedException();
        }

        public void InstallUpdatesProgressEventRaiser(InstallUpdatesProgressEventArgs e)
        {
            throw new NotImplementedException();
        }

        public void FileClickedEventRaiser(FileClickedEventArgs e)
        {
            throw new NotImplementedException();
        }

        public void WebUpdateEventRaiser(WebUpdateEventArgs e)
        {
            throw new NotImplementedException();
        }

        public void WebUpdateCompleteEventRaiser(WebUpdateCompleteEventArgs e)
        {
            throw new NotImplementedException();
        }
    }
}
