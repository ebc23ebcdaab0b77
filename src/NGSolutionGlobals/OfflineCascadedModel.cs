namespace NGSolutionGlobals
{
    /// <summary>
    /// An entry of the offline scanner list: a scanner (ScannerEx) that was connected and has been removed.
    /// </summary>
    public class OfflineCascadedModel
    {
        public object Item { get; set; }
    }
}
