/*
 * Holds a single settable value, the name of a configuration.
 */
using System;

namespace NGScannerCommunication
{
    public class RSMScale
    {
        public string ConfigurationName { get; set; }
    }
}
