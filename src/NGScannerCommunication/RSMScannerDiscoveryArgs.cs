/*
 * Event data that carries a list of RSMScanner objects to the handler.
 */
using System;
using System.Collections.Generic;
using NGSolutionGlobals;

namespace NGScannerCommunication
{
    public class RSMScannerDiscoveryArgs : EventArgs
    {
        public List<RSMScanner> Scanners { get; set; }
    }
}
