/*
 * Carries the plugin versions from a web service query and whether that query completed or timed
 * out.
 */
using System;
using System.Collections.Generic;
using NGSolutionGlobals;

namespace NGWebServiceManager
{
    public class PluginsListAvailableEventArgs : EventArgs
    {
        public List<ScannerPlugInVersion> PluginVersionList { get; set; }

        public WebServiceQueryStatus uRLAvailableStatus { get; set; }
    }
}
