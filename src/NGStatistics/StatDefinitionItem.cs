using System;
using NGSolutionGlobals;

namespace NGStatistics
{
    /// <summary>
    /// A statistic of STATDataDef.xml: the scanner attribute that holds it and how it is shown.
    /// </summary>
    public class StatDefinitionItem
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public GlobalEnumerations.StatDataTypes DataType { get; set; }

        public bool IsResettable { get; set; }

        /// <summary>
        /// The attribute holding the image of the slowest decode; null when the statistic has none.
        /// </summary>
        public string ImageID { get; set; }
    }
}
