/*
 * Returns the culture of the calling thread, so each thread can give a different answer.
 */
using System;
using System.Globalization;
using System.Threading;

namespace NGSolutionGlobals
{
    public static class GlobalUtilities
    {
        public static CultureInfo GetCurrentCulture()
        {
            return Thread.CurrentThread.CurrentCulture;
        }
    }
}
