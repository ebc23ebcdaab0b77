using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public static class GlobalConstants
    {
        public static readonly List<string> BT_SCANNER_ONLY_PARAMETERS;

        public static readonly List<string> SAFE_ARRRAY_PARAMETER_LIST;

        public const string STAGING_FLASH_DRIVE_STAGING_FILEPATH = "STAGING_FLASH_DRIVE_STAGING_FILEPATH";

        public const string STAGING_FLASH_DRIVE_STAGING_FILEPATH_OLD = "STAGING_FLASH_DRIVE_STAGING_FILEPATH_OLD";

        public const string STAGING_FLASH_DRIVE_STATISTICS_FILEPATH = "STAGING_FLASH_DRIVE_STATISTICS_FILEPATH";

        public const string STAGING_FLASH_DRIVE_STATISTICS_FILEPATH_OLD = "STAGING_FLASH_DRIVE_STATISTICS_FILEPATH_OLD";
    }
}
