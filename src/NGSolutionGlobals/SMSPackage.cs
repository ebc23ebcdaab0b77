using System;
using System.Collections.Generic;
using System.Linq;

namespace NGSolutionGlobals
{
    /// <summary>
    /// An SMS package or a staging (SFD) package: its settings and its rules (device groups).
    /// </summary>
    public class SMSPackage
    {
        /// <summary>
        /// Adds a rule with the next free ID, named and set as the package's global data says.
        /// </summary>
        public void AddNewRule(out SMSRule rule)
        {
            int id = Rules.Count == 0 ? 1 : Rules.Max(r => r.Id) + 1;
            rule = new SMSRule()
            {
                Id = id,
                DeviceName = GlobalData.DeviceName + " " + id,
                GlobalData = GlobalData,
                ManagementProtocol = new ParameterValue(GlobalData.ManagementProtocol.Caption, GlobalData.ManagementProtocol.Value),
                RecurrentPattern = new ParameterValue(GlobalData.RecurrentPattern.Caption, GlobalData.RecurrentPattern.Value)
            };
            Rules.Add(rule);
        }

        public bool EnableLogging { get; set; }

        public ParameterValue ExecutionMode { get; set; }

        /// <summary>
        /// The folder a package file was unpacked into.
        /// </summary>
        public string ExtractedFilePath { get; set; }

        public string Filename { get; set; }

        public SMSGlobalData GlobalData { get; set; } = new SMSGlobalData();

        public int LogFileSize { get; set; }

        public ParameterValue LogMethod { get; set; }

        public string LogPath { get; set; }

        public string Name { get; set; }

        public string Notes { get; set; } = "";

        /// <summary>
        /// The plug-in that stopped the package from opening.
        /// </summary>
        public string PkgDiscontinuedPlugin { get; set; }

        public List<SMSRule> Rules { get; set; } = new List<SMSRule>();

        public GlobalEnumerations.SMSPackageStates Status { get; set; }

        public string Version { get; set; }
    }
}
