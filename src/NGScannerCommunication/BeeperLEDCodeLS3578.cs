using System;

namespace NGScannerCommunication
{
    public enum BeeperLEDCodeLS3578
    {
    }
}
