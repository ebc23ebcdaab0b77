/*
 * Carries the state of a web update to event handlers: the current stage, that stage's progress
 * clamped to 0–100, an overall progress derived from the stage, and lists of file names grouped by
 * update file type. UpdateProgress is the only way to change the stage and its progress, and
 * TotalProgress computes its value from those two fields each time it is read.
 */
using System;
using System.Collections.Generic;
using NGSolutionGlobals;

namespace NGApplicationManager
{
    public class WebUpdateEventArgs : EventArgs
    {
        GlobalEnumerations.WebUpdateStages _Stage;
        int _TotalProgress;
        int _StageProgress;
        /// <summary>
        /// Filled in the constructor with an empty list for each file type, so callers can index it
        /// and Add without checking for the key.
        /// </summary>
        Dictionary<GlobalEnumerations.WebUpdateFileTypes, List <string>> _DownloadedFiles = new Dictionary<GlobalEnumerations.WebUpdateFileTypes, List<string>>();

        public WebUpdateEventArgs ()
        {
            _Stage = GlobalEnumerations.WebUpdateStages.WU_NOT_RUNNING;
            _DownloadedFiles.Add(GlobalEnumerations.WebUpdateFileTypes.WU_APP_UPDATE_FILE, new List<string>());  //As of March-2011 these are the only file types there can be in the update catalogue. 
            _DownloadedFiles.Add(GlobalEnumerations.WebUpdateFileTypes.WU_LANG_PACK, new List<string>());        //If they ever add a new file type, we must extend this Dictionary too. 
            _DownloadedFiles.Add(GlobalEnumerations.WebUpdateFileTypes.WU_NEW_PLUGIN, new List<string>());
            _DownloadedFiles.Add(GlobalEnumerations.WebUpdateFileTypes.WU_UPDATE_PLUGIN, new List<string>());

            _TotalProgress = 0;
            _StageProgress = 0;
        }

        /// <summary>
        /// Sets the stage and clamps the progress: -5 becomes 0, 150 becomes 100, and 40 stays 40.
        /// TotalProgress is not recomputed here but on its next read.
        /// </summary>
        public void UpdateProgress(GlobalEnumerations.WebUpdateStages Stage, int StageProgress)
        {
            _Stage = Stage;

            if (StageProgress < 0)
            {
                _StageProgress = 0;
            }
            else if (StageProgress > 100)
            {
                _StageProgress = 100;
            }
            else
            {
                _StageProgress = StageProgress;
            }
        }

        public GlobalEnumerations.WebUpdateStages Stage
        {
            get { return _Stage; }
        }

        public int StageProgress
        {
            get 
            {
                return _StageProgress; 
            }
        }

        /// <summary>
        /// Each stage maps its 0–100 progress into a fixed band using integer division. Example:
        /// downloading update information at 45 gives 10 + 45/10 = 14, and installing updates at 50
        /// gives 35 + (int)20.0 = 55. The result is stored in _TotalProgress.
        /// </summary>
        public int TotalProgress
        {
            get 
            {
                /*The number is simply some proportional/arbirary  value of how much each stage takes in total process of webupdate */ 
                switch (_Stage)
                {
                    case GlobalEnumerations.WebUpdateStages.WU_NOT_RUNNING:
                        _TotalProgress = 0;
                        break;
                    case GlobalEnumerations.WebUpdateStages.WU_CONNECTING_TO_INTERNET:
                        _TotalProgress = _StageProgress / 20;  //endResult: 0 to 5
                        break;
                    case GlobalEnumerations.WebUpdateStages.WU_CONNECTING_TO_UPDATE_SERVER:
                        _TotalProgress = 5 + (_StageProgress / 20); //endResult 5 to 10
                        break;
                    case GlobalEnumerations.WebUpdateStages.WU_DOWNLOADING_UPDATE_INFORMATION:
                        _TotalProgress = 10 + (_StageProgress / 10); //endResult 10 to 20
                        break;
                    case GlobalEnumerations.WebUpdateStages.WU_TRANSFORMING_UPDATE_INFORMATION:
                        _TotalProgress = 20 + (_StageProgress / 10); //endResult 20 to 30
                        break;
                    case GlobalEnumerations.WebUpdateStages.WU_DOWNLOADING_FILES:
                        _TotalProgress = 30 + (_StageProgress / 20); //endResult 30 to 35
                        break;
                    case GlobalEnumerations.WebUpdateStages.WU_INSTALLING_UPDATES:
                        _TotalProgress = 35 + (int)(_StageProgress / 2.5); //endResult 35 to 75
                        break;
                    case GlobalEnumerations.WebUpdateStages.WU_INSTALLATION_COMPLETED:
                        _TotalProgress = 75 + _StageProgress / 5;   //endResult 75 to 95
                        break;
                    case GlobalEnumerations.WebUpdateStages.WU_RESTARTNG_WEBUPDATE:
                        _TotalProgress = 95 + _StageProgress / 20; //endResult 95 to 100
                        break;
                    // WU_COMPLETED keeps the value stored by the previous read, so it returns 0 if
                    // TotalProgress was never read before.
                    case GlobalEnumerations.WebUpdateStages.WU_COMPLETED:
                        break;
                    default:
                        _TotalProgress = 0;
                        break;
                }

                return _TotalProgress;
            }
        }

        /// <summary>
        /// Returns the live dictionary rather than a copy, so a handler that adds to its lists
        /// changes this object.
        /// </summary>
        public Dictionary<GlobalEnumerations.WebUpdateFileTypes, List<string>> DonwloadedFiles
        {
            get 
            { 
                return _DownloadedFiles; 
            }
        }
    }
}
