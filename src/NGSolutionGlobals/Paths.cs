/*
 * Resolves the application's folders from three bases: the application, common application data
 * and system temp folders. Each base is computed once, when the static fields are initialized.
 * Each derived folder is rebuilt from its base on every read unless a value has been set for it,
 * so changing a base moves every derived folder that was not set itself. Setting a derived
 * property back to null restores its computed default. PluginTemp builds on Temp, so it follows
 * Temp and, through it, SystemTemp.
 */
using System;
using System.IO;

namespace NGSolutionGlobals
{
    /// <summary>
    /// The folders the application works in. Each has a Windows-like default and can be set,
    /// so that a host (or a test) points the application at a folder of its own.
    /// </summary>
    public static class Paths
    {
        /// <summary>
        /// Trailing separators are trimmed so that appending a "\"-prefixed subfolder gives a
        /// single separator.
        /// </summary>
        private static string _app = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
        /// <summary>
        /// Built with no trailing separator, like the trimmed bases; a value set later needs the
        /// same form, because every derived path appends a separator of its own.
        /// </summary>
        private static string _applicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\123Scan2";
        private static string _systemTemp = Path.GetTempPath().TrimEnd('\\', '/');
        private static string _temp;
        private static string _resourceFilePath;
        private static string _pluginTemp;
        private static string _logPath;
        private static string _statisticsPath;
        private static string _scannerPluginListPath;
        private static string _appDeveloperReportPath;

        public static string App
        {
            get { return _app; }
            set { _app = value; }
        }

        public static string ApplicationData
        {
            get { return _applicationData; }
            set { _applicationData = value; }
        }

        public static string SystemTemp
        {
            get { return _systemTemp; }
            set { _systemTemp = value; }
        }

        public static string Temp
        {
            // Example: with SystemTemp set to X and Temp never set, Temp reads X\123Scan2 and
            // PluginTemp reads X\123Scan2\Plug-ins.
            get { return _temp ?? _systemTemp + "\\123Scan2"; }
            set { _temp = value; }
        }

        public static string ResourceFilePath
        {
            get { return _resourceFilePath ?? _app + "\\Resources"; }
            set { _resourceFilePath = value; }
        }

        public static string PluginTemp
        {
            get { return _pluginTemp ?? Temp + "\\Plug-ins"; }
            set { _pluginTemp = value; }
        }

        public static string LogPath
        {
            get { return _logPath ?? _applicationData + "\\Logs"; }
            set { _logPath = value; }
        }

        public static string StatisticsPath
        {
            get { return _statisticsPath ?? _applicationData + "\\Statistics"; }
            set { _statisticsPath = value; }
        }

        public static string ScannerPluginListPath
        {
            // Unlike AppDeveloperReportPath, this default ends with a separator, so a file name
            // can be appended directly.
            get { return _scannerPluginListPath ?? _applicationData + "\\Reports\\"; }
            set { _scannerPluginListPath = value; }
        }

        public static string AppDeveloperReportPath
        {
            get { return _appDeveloperReportPath ?? _applicationData + "\\Reports"; }
            set { _appDeveloperReportPath = value; }
        }
    }
}
