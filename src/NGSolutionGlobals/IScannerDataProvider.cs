using System;

namespace NGSolutionGlobals
{
    public interface IScannerDataProvider
    {
    }
}
