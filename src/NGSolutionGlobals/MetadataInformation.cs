using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    /// <summary>
    /// What a plug-in's metadata says of the firmware files it carries.
    /// </summary>
    public class MetadataInformation
    {
        /// <summary>
        /// The MD5 hash (hex) of each firmware file, by file name.
        /// </summary>
        public Dictionary<string, string> FirmwareHashes { get; } = new Dictionary<string, string>();
    }
}
