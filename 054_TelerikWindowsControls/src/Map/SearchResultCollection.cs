using System.Collections.ObjectModel;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a collection of <see cref="SearchResultBase"/> items.
    /// </summary>
    public class SearchResultCollection : ObservableCollection<SearchResultBase>
    {
    }
}
