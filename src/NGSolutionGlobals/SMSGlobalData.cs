using System;

namespace NGSolutionGlobals
{
    public class SMSGlobalData
    {
        public bool IsSaved { get; set; }

        public string PluginFolder { get; set; }

        public bool EventOnPackageDownload { get; set; }
    }
}
