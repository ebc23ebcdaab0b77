/*
 * An immutable pair of family and model names, both fixed by the constructor.
 */
using System;

namespace NGSolutionGlobals
{
    public class ScannerModel
    {
        public ScannerModel(string family, string model)
        {
            Family = family;
            Model = model;
        }

        public string Family { get; }

        public string Model { get; }
    }
}
