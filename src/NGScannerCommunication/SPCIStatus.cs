/*
 * Five status values numbered 0 to 4 in declared order, so OK is 3.
 */
using System;

namespace NGScannerCommunication
{
    public enum SPCIStatus
    {
        INPROGRESS,
        NOCONNECTED,
        NOSCANNERDETECTED,
        OK,
        UNEXPECTEDERRORDURINGINIT
    }
}
