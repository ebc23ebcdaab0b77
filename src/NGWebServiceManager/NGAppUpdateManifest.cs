using System;
using System.Collections.Generic;

namespace NGWebServiceManager
{
    public class NGAppUpdateManifest
    {
        public List<ApplicationUpdate> FileUpdates { get; set; }

        public bool LoadManifest(string manifestFile)
        {
            throw new NotImplementedException();
        }

        public bool SaveManifest(string manifestFile)
        {
            throw new NotImplementedException();
        }

        public string Version { get; set; }
    }
}
