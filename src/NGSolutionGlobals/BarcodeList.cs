using System;

namespace NGSolutionGlobals
{
    public class BarcodeList
    {
        public BarcodeList(string codeType, string name, int textID, string mdfValue, int adfValue, int index, string barcode)
        {
            MDFValue = mdfValue;
        }

        public string MDFValue { get; set; }
    }
}
