using System;
using NGSolutionGlobals;

namespace NGApplicationManager
{
    public partial class ApplicationManager
    {
        public bool InitializeSPCIBarcodePrintDialog(string barcodeData, ref NGPrint PrintObject) { throw new NotImplementedException(); }
        public bool InitializeDefaultsBarcodePrintDialog(string barcodeData, ref NGPrint PrintObject) { throw new NotImplementedException(); }
        public bool InitializeRebootScannerBarcodePrintDialog(string barcodeData, ref NGPrint PrintObject) { throw new NotImplementedException(); }
        public bool InitializeSMSLoadingInstructionsPrintDialog(string barcodeData, ref NGPrint PrintObject) { throw new NotImplementedException(); }
        public bool InitializeSampleBarcodePrintDialog(string barcodeData, ref NGPrint PrintObject) { throw new NotImplementedException(); }
        public bool RefreshSPCIBarcodePrintDialog(string barcodeData, ref NGPrint PrintObject) { throw new NotImplementedException(); }
        public bool RefreshDefaultsBarcodePrintDialog(string barcodeData, ref NGPrint PrintObject) { throw new NotImplementedException(); }
        public bool RefreshRebootScannerBarcodePrintDialog(string barcodeData, ref NGPrint PrintObject) { throw new NotImplementedException(); }
        public bool RefreshSampleBarcodePrintDialog(string barcodeData, ref NGPrint PrintObject) { throw new NotImplementedException(); }
        public bool RefreshModeChangeBarcodePrintDialog(bool isModeChange, string barcodeData, ref NGPrint PrintObject) { throw new NotImplementedException(); }
        public bool RefreshSMSLoadingInstructionsPrintDialog(ref NGPrint PrintObject) { throw new NotImplementedException(); }
    }
}
