using System.Collections.ObjectModel;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a collection of ZoomLevelGrid items.
    /// </summary>
    public class ZoomLevelGridCollection : ObservableCollection<ZoomLevelGrid>
    {
        /// <summary>
        /// Initializes a new instance of the ZoomLevelGridCollection class that is empty and has default initial capacity.
        /// </summary>
        public ZoomLevelGridCollection()
        {
        }
    }
}
