/*
 * Names the kinds of barcode the reports work with; the members after USBCradlePairing are aliases
 * of earlier members, not new kinds.
 */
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
        PAIRINGHIDPSLAVEBARCODE,
        REBOOTSCANNER,
        SERIALPROFILEMASTERBARCODE,
        SERIALPROFILESLAVEBARCODE,
        SPCI,
        TRIGGERBARCODE,
        Trigger,
        USBBootModePairing,
        USBCOMMBARCODE,
        USBCradlePairing,
        /// <summary>
        /// Each alias takes the value of the member it names, so PAIRING equals USBCradlePairing
        /// (14), and ToString on such a value may give either name.
        /// </summary>
        PAIRING = USBCradlePairing,
        PAIRING_HIDPSLAVE = PAIRINGHIDPSLAVEBARCODE,
        PAIRING_SPPMASTER = SERIALPROFILEMASTERBARCODE,
        PAIRING_SPPSLAVE = SERIALPROFILESLAVEBARCODE,
        PAIRING_SSI = USBBootModePairing,
        TRIGGER = TRIGGERBARCODE,
        USB_COMMS = USBCOMMBARCODE
    }
}
