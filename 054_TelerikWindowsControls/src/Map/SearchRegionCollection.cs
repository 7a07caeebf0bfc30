using System.Collections.ObjectModel;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a collection of search regions.
    /// </summary>
    public class SearchRegionCollection : ObservableCollection<SearchRegion>
    {
    }
}
