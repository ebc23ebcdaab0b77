using System;

namespace NGReporter
{
    public static class ReporterUtil
    {
        public static void LogError(string message, Exception exception)
        {
            throw new NotImplementedException();
        }

        public static bool LoggingEnabled { get; set; }
    }
}
