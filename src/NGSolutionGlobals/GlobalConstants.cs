using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    /// <summary>
    /// Parameters are listed by number as strings, so they match only string ids.
    /// </summary>
    public static class GlobalConstants
    {
        /// <summary>Parameters a cordless scanner holds for its radio link: its values do not replace its cradle's.</summary>
        public static readonly List<string> BT_SCANNER_ONLY_PARAMETERS = new List<string> { "538" };

        /// <summary>Array parameters read together, as one request, in privilege mode (ADF, DL parsing, MDF buffers).</summary>
        public static readonly List<string> SAFE_ARRRAY_PARAMETER_LIST = new List<string> { "392", "646", "834" };

        /// <summary>
        /// These paths begin with a backslash and are appended to a drive root: "E:" gives
        /// E:\Staging\Configurations. The _OLD paths are the same folders at the root.
        /// </summary>
        public const string STAGING_FLASH_DRIVE_STAGING_FILEPATH = @"\Staging\Configurations";

        public const string STAGING_FLASH_DRIVE_STAGING_FILEPATH_OLD = @"\Configurations";

        public const string STAGING_FLASH_DRIVE_STATISTICS_FILEPATH = @"\Staging\Statistics";

        public const string STAGING_FLASH_DRIVE_STATISTICS_FILEPATH_OLD = @"\Statistics";
    }
}
