using System;

namespace NGReporter
{
    public enum BarcodeTypes
    {
        CODE128B,
        DEFAULTS,
        IOLogo,
        Image,
        NOREAD,
        PAIRING,
        PAIRINGHIDPSLAVEBARCODE,
        PAIRING_HIDPSLAVE,
        PAIRING_SPPMASTER,
        PAIRING_SPPSLAVE,
        PAIRING_SSI,
        REBOOTSCANNER,
        SERIALPROFILEMASTERBARCODE,
        SERIALPROFILESLAVEBARCODE,
        SPCI,
        TRIGGER,
        TRIGGERBARCODE,
        Trigger,
        USBBootModePairing,
        USBCOMMBARCODE,
        USBCradlePairing,
        USB_COMMS
    }
}
