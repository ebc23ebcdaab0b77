/*
 * Holds one statistic as it was read: its identity, data type, the raw current value and the value
 * shown, plus the slowest-decode image and its state. SlowestImage keeps its bitmap in an object
 * field and casts it back on read.
 */
using System;
using System.Windows.Media.Imaging;
using NGSolutionGlobals;

namespace NGStatistics
{
    public class StatItem
    {
        public object CurrentValue { get; set; }

        public GlobalEnumerations.StatDataTypes DataType { get; set; }

        public object DisplayValue { get; set; }

        public string ID { get; set; }

        public GlobalEnumerations.StatSlowestDecodeImageStates ImageState { get; set; }

        public string Name { get; set; }

        private object _slowestImage;
        public BitmapSource SlowestImage
        {
            get { return (BitmapSource)_slowestImage; }
            set { _slowestImage = value; }
        }
    }
}
