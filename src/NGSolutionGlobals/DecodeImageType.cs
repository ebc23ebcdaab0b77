/*
 * Three string identifiers of a code type: BarcodeType, Dec_ID and ID.
 */
namespace NGSolutionGlobals
{
    public class DecodeImageType
    {
        public string BarcodeType { get; set; }

        public string Dec_ID { get; set; }

        public string ID { get; set; }
    }
}
