/*
 * Handler signature for events that pass RSMScannerDiscoveryArgs along with the sender.
 */
using System;

namespace NGScannerCommunication
{
    public delegate void RSMScannerDiscoveryEventHandler(object sender, RSMScannerDiscoveryArgs e);
}
