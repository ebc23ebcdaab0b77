using System;
using System.Globalization;

namespace NGSolutionGlobals
{
    public static class GlobalUtilities
    {
        public static CultureInfo GetCurrentCulture()
        {
            throw new NotImplementedException();
        }
    }
}
