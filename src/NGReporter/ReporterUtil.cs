using System;
using System.IO;
using NGSolutionGlobals;

namespace NGReporter
{
    public static class ReporterUtil
    {
        public static bool LoggingEnabled { get; set; }

        /// <summary>
        /// Appends an error to Reporter.log in the temp folder when logging is enabled.
        /// </summary>
        public static void LogError(string message, Exception exception)
        {
            if (!LoggingEnabled)
            {
                return;
            }
            string entry = DateTime.Now.ToString("s") + " " + message + Environment.NewLine;
            if (exception != null && message != exception.ToString())
            {
                entry += exception + Environment.NewLine;
            }
            try
            {
                File.AppendAllText(Paths.Temp + @"\Reporter.log", entry);
            }
            catch (IOException)
            {
                // an error that cannot be logged is dropped: logging runs inside the callers' error handling
            }
        }
    }
}
