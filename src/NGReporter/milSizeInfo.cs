namespace NGReporter
{
    /// <summary>
    /// One entry of the barcode size list: its text and the width of the narrowest bar in mils (0: the default).
    /// </summary>
    public class milSizeInfo
    {
        public string desc;

        public double mil;
    }
}
