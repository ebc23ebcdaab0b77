namespace NGReporter
{
    /// <summary>
    /// A paper size; width and height in portrait, in hundredths of an inch.
    /// </summary>
    public class PaperType
    {
        public string PaperName { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }
    }
}
