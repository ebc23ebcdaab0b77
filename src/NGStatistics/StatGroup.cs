using System;

namespace NGStatistics
{
    /// <summary>
    /// A group of statistics of STATDataDef.xml.
    /// </summary>
    public class StatGroup
    {
        public string ID { get; set; }

        public string Name { get; set; }
    }
}
