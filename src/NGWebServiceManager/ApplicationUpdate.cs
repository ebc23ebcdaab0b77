namespace NGWebServiceManager
{
    /// <summary>
    /// One file of an application update: where the service serves it, where it is installed, its size and MD5.
    /// </summary>
    public class ApplicationUpdate
    {
        public string AbsoluteSourcePath { get; set; }

        public string AbsoluteTargetPath { get; set; }

        public string CheckSum { get; set; }

        public long SizeInBytes { get; set; }
    }
}
