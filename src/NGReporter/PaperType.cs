using System;

namespace NGReporter
{
    public class PaperType
    {
        public string PaperName { get; set; }
    }
}
