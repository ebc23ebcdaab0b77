using System.Collections.ObjectModel;

namespace NGSolutionGlobals
{
    /// <summary>
    /// A node of the online scanner tree: a scanner (ScannerEx) and the scanners it holds, a cradle's cordless scanners.
    /// </summary>
    public class CascadedModel
    {
        public CascadedModel(ScannerEx item)
        {
            Item = item;
            Children = new ObservableCollection<CascadedModel>();
        }

        public object Item { get; private set; }

        public ObservableCollection<CascadedModel> Children { get; private set; }
    }
}
