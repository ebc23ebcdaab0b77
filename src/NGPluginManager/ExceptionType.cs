/*
 * Kinds of failure that plug-in manager exceptions report, such as missing paths or copy errors.
 */
using System;

namespace NGPluginManager
{
    public enum ExceptionType
    {
        ConnectionIssue,
        FileCopyError,
        FileLoadError,
        FirmwareFileExist,
        PackListFileExist,
        PathNotFound,
        ResetFailed,
        TempFileExist
    }
}
