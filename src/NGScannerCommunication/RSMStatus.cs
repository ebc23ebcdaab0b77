/*
 * OK, SUCCESS and Success are aliases of RSM_SUCCESS, so all four compare equal, and ToString on
 * that value may print any of the four names.
 */
using System;

namespace NGScannerCommunication
{
    public enum RSMStatus
    {
        ComException,
        CommunicationError,
        ProgrammingError,
        RSM_INV_ATTRIBUTE,
        RSM_NO_RESPONSE_COMPLETE,
        RSM_NO_RESPONSE_FAILED,
        RSM_SUCCESS,
        ScannerInexistant,
        ServiceNotAvailable,
        SuccessNoChange,
        OK = RSM_SUCCESS,
        SUCCESS = RSM_SUCCESS,
        Success = RSM_SUCCESS
    }
}
