/*
 * Event data for a finished update check: application updates, new plug-ins, plug-in updates and a
 * return code, all fixed at construction.
 */
using System;
using System.Collections.Generic;
using NGWebServiceManager;

namespace NGSolutionGlobals
{
    public class CheckForUpdatesCompleteEventArgs : EventArgs
    {
        /// <summary>
        /// For results that carry only a code, the three lists start empty rather than null, so
        /// handlers can enumerate them without checks.
        /// </summary>
        public CheckForUpdatesCompleteEventArgs(GlobalEnumerations.CheckForUpdatesReturnCodes returnCode)
            : this(new List<ApplicationUpdate>(), new List<ScannerPlugInVersion>(), new List<ScannerPlugInVersion>(), returnCode)
        {
        }

        /// <summary>
        /// Stores the lists as given, not copies, so later changes the caller makes to them show
        /// through here.
        /// </summary>
        public CheckForUpdatesCompleteEventArgs(List<ApplicationUpdate> applicationUpdates, List<ScannerPlugInVersion> newPlugins, List<ScannerPlugInVersion> pluginUpdates, GlobalEnumerations.CheckForUpdatesReturnCodes returnCode)
        {
            ApplicationUpdates = applicationUpdates;
            NewPlugins = newPlugins;
            PluginUpdates = pluginUpdates;
            ReturnCode = returnCode;
        }

        public List<ApplicationUpdate> ApplicationUpdates { get; private set; }

        public List<ScannerPlugInVersion> NewPlugins { get; private set; }

        public List<ScannerPlugInVersion> PluginUpdates { get; private set; }

        public GlobalEnumerations.CheckForUpdatesReturnCodes ReturnCode { get; private set; }
    }
}
