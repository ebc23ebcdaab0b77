using System;

namespace NGReporter
{
    public enum ReportOrientation
    {
        LANDSCAPE,
        PORTRAIT
    }
}
