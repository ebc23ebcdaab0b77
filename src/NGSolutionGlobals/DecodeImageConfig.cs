using System.Collections.Generic;

namespace NGSolutionGlobals
{
    /// <summary>
    /// The code types of the slowest-decode image (parameter 1755): those the scanner offers and those selected.
    /// </summary>
    public class DecodeImageConfig
    {
        public void AddDecodeImage(DecodeImageType decodeImageType)
        {
            DecodeImageCodes.Add(decodeImageType);
        }

        public List<DecodeImageType> DecodeImageCodes { get; set; } = new List<DecodeImageType>();

        public List<DecodeImageType> SelectedDecodeImageCodes { get; set; } = new List<DecodeImageType>();
    }
}
