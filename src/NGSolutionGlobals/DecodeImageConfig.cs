using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class DecodeImageConfig
    {
        public void AddDecodeImage(DecodeImageType decodeImageType)
        {
            throw new NotImplementedException();
        }

        public List<DecodeImageType> DecodeImageCodes { get; set; }

        public List<DecodeImageType> SelectedDecodeImageCodes { get; set; }
    }
}
