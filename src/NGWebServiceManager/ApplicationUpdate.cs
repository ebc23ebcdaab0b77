using System;

namespace NGWebServiceManager
{
    public class ApplicationUpdate
    {
        public string AbsoluteSourcePath { get; set; }

        public string AbsoluteTargetPath { get; set; }

        public string CheckSum { get; set; }

        public long SizeInBytes { get; set; }
    }
}
