/*
 * Gives the program one shared event hub: every event has a public raiser method, so any code can
 * raise it, and every subscriber gets the hub as the sender. Each raiser uses ?.Invoke, so raising
 * an event with no subscribers does nothing. Handlers run one after another on the raising thread,
 * and an exception in one stops the rest and reaches the caller of the raiser.
 */
using System;
using NGApplicationManager;

namespace NGSolutionGlobals
{
    /// <summary>
    /// The application's events, raised by the library and handled by the program's window.
    /// </summary>
    public class NGEvents
    {
        /// <summary>
        /// Created once when the type is first used; GetManager always returns this same object, so
        /// subscribers and raisers must both go through it.
        /// </summary>
        private static readonly NGEvents _manager = new NGEvents();

        public static NGEvents GetManager()
        {
            return _manager;
        }

        public event EventHandler TooManyScannerEntriesInRegistry;

        public event EventHandler<CheckForUpdatesCompleteEventArgs> CheckForUpdateComplete;

        public event EventHandler<WebDownloadStatusEventArgs> WebDownload;

        public event EventHandler<WebDownloadProgressEventArgs> WebDownloadProgress;

        public event EventHandler<InstallUpdateEventArgs> InstallUpdate;

        public event EventHandler<InstallUpdatesProgressEventArgs> InstallUpdatesProgress;

        public event EventHandler<FileClickedEventArgs> FileClicked;

        public event EventHandler<WebUpdateEventArgs> WebUpdate;

        public event EventHandler<WebUpdateCompleteEventArgs> WebUpdateComplete;

        public void TooManyScannerEntriesInRegistryEventRaiser()
        {
            // This event passes EventArgs.Empty; every other raiser passes on the args object its
            // caller gives it.
            TooManyScannerEntriesInRegistry?.Invoke(this, EventArgs.Empty);
        }

        public void CheckForUpdateCompleteEventRaiser(CheckForUpdatesCompleteEventArgs e)
        {
            CheckForUpdateComplete?.Invoke(this, e);
        }

        public void WebDownloadEventRaiser(WebDownloadStatusEventArgs e)
        {
            WebDownload?.Invoke(this, e);
        }

        public void WebDownloadProgessEventRaiser(WebDownloadProgressEventArgs e)
        {
            WebDownloadProgress?.Invoke(this, e);
        }

        public void InstallUpdateEventRaiser(InstallUpdateEventArgs e)
        {
            InstallUpdate?.Invoke(this, e);
        }

        public void InstallUpdatesProgressEventRaiser(InstallUpdatesProgressEventArgs e)
        {
            InstallUpdatesProgress?.Invoke(this, e);
        }

        public void FileClickedEventRaiser(FileClickedEventArgs e)
        {
            FileClicked?.Invoke(this, e);
        }

        public void WebUpdateEventRaiser(WebUpdateEventArgs e)
        {
            WebUpdate?.Invoke(this, e);
        }

        public void WebUpdateCompleteEventRaiser(WebUpdateCompleteEventArgs e)
        {
            WebUpdateComplete?.Invoke(this, e);
        }
    }
}
