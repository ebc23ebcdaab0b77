using System;

namespace NGScannerCommunication
{
    public enum BeeperLEDCodeLS4278
    {
    }
}
