/*
 * Raises a scripted series of web update progress events through NGEvents, with Thread.Sleep
 * between steps so that the stages take visible time, and then reports a fixed set of file names
 * for each update file type. One WebUpdateEventArgs object is updated and raised again at each
 * step. StopWebDownload only sets the flag that StartWebDownload checks before its final success
 * event.
 */
using System.Threading;
using NGSolutionGlobals;

namespace NGApplicationManager
{
    /*This class was just here to test something else, it was used before the realtime temporary functions were invented.*/
    internal class WebDownloadInterface
    {
        /// <summary>
        /// Created on the first GetManager call and reused after that.
        /// </summary>
        private static WebDownloadInterface _instance;

        static public WebDownloadInterface GetManager()
        {
            if (_instance == null)
                _instance = new WebDownloadInterface();
            return _instance;
        }

        /// <summary>
        /// Starts true; StartWebDownload sets it to false on entry, and StopWebDownload sets it
        /// back to true.
        /// </summary>
        bool _IsCanceled = true;

        private WebDownloadInterface()
        {
        }

        /// <summary>
        /// Runs entirely on the calling thread and blocks it for about 19 seconds of sleeps: seven
        /// 1-second waits around the download stage, 100 waits of 100 ms in the transform loop, and
        /// two more 1-second waits.
        /// </summary>
        public void StartWebDownload()
        {
            _IsCanceled = false;

            /* This test code simulates the web update. */

            WebUpdateEventArgs e = new WebUpdateEventArgs();
            // The same e is passed to every raise, so a handler that keeps the reference sees it
            // change with each later step.
            NGEvents nge = NGEvents.GetManager();
                       
            //Before any connection is been made with the update server and internet connections
            e.UpdateProgress(GlobalEnumerations.WebUpdateStages.WU_CONNECTING_TO_INTERNET, 0);
            nge.WebUpdateEventRaiser(e);
            // These UpdateProgress calls change e without raising it, so handlers only see
            // whatever state e holds at the next raise.
            e.UpdateProgress(GlobalEnumerations.WebUpdateStages.WU_CONNECTING_TO_INTERNET, 100);

            e.UpdateProgress(GlobalEnumerations.WebUpdateStages.WU_CONNECTING_TO_UPDATE_SERVER, 0);
            e.UpdateProgress(GlobalEnumerations.WebUpdateStages.WU_COMPLETED, 0);
            NGEvents.GetManager().WebUpdateCompleteEventRaiser(new WebUpdateCompleteEventArgs(GlobalEnumerations.WebUpdateCompleteReturnCodes.WU_INTERNET_CONNECTION_ERROR));
            _IsCanceled = true;

            e.UpdateProgress(GlobalEnumerations.WebUpdateStages.WU_CONNECTING_TO_UPDATE_SERVER, 100);

            // The download stage is raised at 0, 20, 40, 60, 80 and 100, one second apart.
            e.UpdateProgress(GlobalEnumerations.WebUpdateStages.WU_DOWNLOADING_UPDATE_INFORMATION, 0);
            Thread.Sleep(1000);
                nge.WebUpdateEventRaiser(e);
            Thread.Sleep(1000); //If you didn’t slept, the whole thing will be done in a moment
                e.UpdateProgress(GlobalEnumerations.WebUpdateStages.WU_DOWNLOADING_UPDATE_INFORMATION, 20);
                nge.WebUpdateEventRaiser(e);
            Thread.Sleep(1000);
                e.UpdateProgress(GlobalEnumerations.WebUpdateStages.WU_DOWNLOADING_UPDATE_INFORMATION, 40);
                nge.WebUpdateEventRaiser(e);
            Thread.Sleep(1000);
                e.UpdateProgress(GlobalEnumerations.WebUpdateStages.WU_DOWNLOADING_UPDATE_INFORMATION, 60);
                nge.WebUpdateEventRaiser(e);
            Thread.Sleep(1000);
                e.UpdateProgress(GlobalEnumerations.WebUpdateStages.WU_DOWNLOADING_UPDATE_INFORMATION, 80);
                nge.WebUpdateEventRaiser(e);
            Thread.Sleep(1000);
                e.UpdateProgress(GlobalEnumerations.WebUpdateStages.WU_DOWNLOADING_UPDATE_INFORMATION, 100);
                nge.WebUpdateEventRaiser(e);
            Thread.Sleep(1000);

            //Update information processing and tranforming
            for (int i = 0; i < 100; i++)
                {
                    e.UpdateProgress(GlobalEnumerations.WebUpdateStages.WU_TRANSFORMING_UPDATE_INFORMATION, i);
                    nge.WebUpdateEventRaiser(e);
                    Thread.Sleep(100);
                }
            // The loop stops at 99, so this raise supplies 100.
            e.UpdateProgress(GlobalEnumerations.WebUpdateStages.WU_TRANSFORMING_UPDATE_INFORMATION, 100);
            nge.WebUpdateEventRaiser(e);
            Thread.Sleep(1000);    //If you didn’t slept, this stage will be done in a moment

            // Each indexer works only because the WebUpdateEventArgs constructor adds these four
            // keys; four fixed names go into each list.
            e.DonwloadedFiles[GlobalEnumerations.WebUpdateFileTypes.WU_UPDATE_PLUGIN].Add("Up Plugin 1");
            e.DonwloadedFiles[GlobalEnumerations.WebUpdateFileTypes.WU_UPDATE_PLUGIN].Add("Up Plugin 2");
            e.DonwloadedFiles[GlobalEnumerations.WebUpdateFileTypes.WU_UPDATE_PLUGIN].Add("Up Plugin 3");
            e.DonwloadedFiles[GlobalEnumerations.WebUpdateFileTypes.WU_UPDATE_PLUGIN].Add("Up Plugin 4");
            e.DonwloadedFiles[GlobalEnumerations.WebUpdateFileTypes.WU_NEW_PLUGIN].Add("New Plugin 1");
            e.DonwloadedFiles[GlobalEnumerations.WebUpdateFileTypes.WU_NEW_PLUGIN].Add("New Plugin 2");
            e.DonwloadedFiles[GlobalEnumerations.WebUpdateFileTypes.WU_NEW_PLUGIN].Add("New Plugin 3");
            e.DonwloadedFiles[GlobalEnumerations.WebUpdateFileTypes.WU_NEW_PLUGIN].Add("New Plugin 4");
            e.DonwloadedFiles[GlobalEnumerations.WebUpdateFileTypes.WU_LANG_PACK].Add("Language Pack For English Version 1");
            e.DonwloadedFiles[GlobalEnumerations.WebUpdateFileTypes.WU_LANG_PACK].Add("Language Pack For English Version 2");
            e.DonwloadedFiles[GlobalEnumerations.WebUpdateFileTypes.WU_LANG_PACK].Add("Language Pack For English Version 3");
            e.DonwloadedFiles[GlobalEnumerations.WebUpdateFileTypes.WU_LANG_PACK].Add("Language Pack For English Version 4");
            e.DonwloadedFiles[GlobalEnumerations.WebUpdateFileTypes.WU_APP_UPDATE_FILE].Add("App Update 1");
            e.DonwloadedFiles[GlobalEnumerations.WebUpdateFileTypes.WU_APP_UPDATE_FILE].Add("App Update 2");
            e.DonwloadedFiles[GlobalEnumerations.WebUpdateFileTypes.WU_APP_UPDATE_FILE].Add("App Update 3");
            e.DonwloadedFiles[GlobalEnumerations.WebUpdateFileTypes.WU_APP_UPDATE_FILE].Add("App Update 4");
     
            nge.WebUpdateEventRaiser(e);
            Thread.Sleep(1000);    //If you didn’t slept, this stage will be done in a moment

            if (!_IsCanceled)
                NGEvents.GetManager().WebUpdateCompleteEventRaiser(new WebUpdateCompleteEventArgs(GlobalEnumerations.WebUpdateCompleteReturnCodes.WU_SUCCESS)); //This is just like the call back, it doesnt realy means completed
        }

        /// <summary>
        /// Sets only the flag; a running StartWebDownload keeps sleeping and raising progress
        /// events, because it checks the flag just once, at its end.
        /// </summary>
        public void StopWebDownload()
        {
            _IsCanceled = true;
        }
    }
}
