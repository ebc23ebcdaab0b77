/*
 * Keys naming vendor texts; VendorData passes the member name as lookup text.
 */
using System;

namespace NGSolutionGlobals
{
    public enum VendorTextKey
    {
        DriverDownloadPage,
        NG_REGISTRY_KEY
    }
}
