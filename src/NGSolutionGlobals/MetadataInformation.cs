using System;

namespace NGSolutionGlobals
{
    public class MetadataInformation
    {
    }
}
