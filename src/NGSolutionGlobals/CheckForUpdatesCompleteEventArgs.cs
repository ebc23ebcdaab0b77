using System;
using System.Collections.Generic;
using NGWebServiceManager;

namespace NGSolutionGlobals
{
    public class CheckForUpdatesCompleteEventArgs : EventArgs
    {
        public CheckForUpdatesCompleteEventArgs(GlobalEnumerations.CheckForUpdatesReturnCodes returnCode)
        {
        }

        public CheckForUpdatesCompleteEventArgs(List<ApplicationUpdate> applicationUpdates, List<ScannerPlugInVersion> newPlugins, List<ScannerPlugInVersion> pluginUpdates, GlobalEnumerations.CheckForUpdatesReturnCodes returnCode)
        {
        }
    }
}
