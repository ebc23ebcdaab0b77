using System;

namespace NGReporter
{
    public class milSizeInfo
    {
        public string desc;
    }
}
