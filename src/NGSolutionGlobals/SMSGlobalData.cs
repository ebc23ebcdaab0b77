using System;

namespace NGSolutionGlobals
{
    /// <summary>
    /// What an SMS or staging package and all its rules share.
    /// </summary>
    public class SMSGlobalData
    {
        public bool IsSaved { get; set; }

        /// <summary>
        /// The folder of a package file that holds the plug-ins of its rules.
        /// </summary>
        public string PluginFolder { get; set; }

        public bool EventOnPackageDownload { get; set; }

        /// <summary>
        /// The name of a new rule, before its number.
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// The management protocol a new rule starts with.
        /// </summary>
        public ParameterValue ManagementProtocol { get; set; }

        /// <summary>
        /// The recurrence pattern a new rule starts with.
        /// </summary>
        public ParameterValue RecurrentPattern { get; set; }
    }
}
