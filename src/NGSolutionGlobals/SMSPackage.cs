using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class SMSPackage
    {
        public void AddNewRule(out SMSRule rule)
        {
            throw new NotImplementedException();
        }

        public bool EnableLogging { get; set; }

        public ParameterValue ExecutionMode { get; set; }

        public string ExtractedFilePath { get; set; }

        public string Filename { get; set; }

        public SMSGlobalData GlobalData { get; set; }

        public int LogFileSize { get; set; }

        public ParameterValue LogMethod { get; set; }

        public string LogPath { get; set; }

        public string Name { get; set; }

        public string Notes { get; set; }

        public string PkgDiscontinuedPlugin { get; set; }

        public List<SMSRule> Rules { get; set; }

        public GlobalEnumerations.SMSPackageStates Status { get; set; }

        public string Version { get; set; }
    }
}
