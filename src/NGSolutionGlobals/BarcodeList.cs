/*
 * Keeps two values of a barcode type, Name and MDFValue, taken from the constructor's name and
 * mdfValue; both stay settable afterwards.
 */
namespace NGSolutionGlobals
{
    /// <summary>
    /// A barcode type of Barcodes\BarcodeList.xml.
    /// </summary>
    public class BarcodeList
    {
        public BarcodeList(string codeType, string name, int textID, string mdfValue, int adfValue, int index, string barcode)
        {
            Name = name;
            MDFValue = mdfValue;
        }

        public string Name { get; set; }

        public string MDFValue { get; set; }
    }
}
