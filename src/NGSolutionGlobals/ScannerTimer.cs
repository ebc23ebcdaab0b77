using System;

namespace NGSolutionGlobals
{
    public class ScannerTimer
    {
    }
}
