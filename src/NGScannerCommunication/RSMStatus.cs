using System;

namespace NGScannerCommunication
{
    public enum RSMStatus
    {
        ComException,
        CommunicationError,
        OK,
        ProgrammingError,
        RSM_INV_ATTRIBUTE,
        RSM_NO_RESPONSE_COMPLETE,
        RSM_NO_RESPONSE_FAILED,
        RSM_SUCCESS,
        SUCCESS,
        ScannerInexistant,
        ServiceNotAvailable,
        Success,
        SuccessNoChange
    }
}
