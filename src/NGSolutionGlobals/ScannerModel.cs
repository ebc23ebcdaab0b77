using System;

namespace NGSolutionGlobals
{
    public class ScannerModel
    {
        public ScannerModel(string family, string model)
        {
        }
    }
}
