using System.Collections.ObjectModel;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a collection of search result sets.
    /// </summary>
    public class SearchResultSetCollection : ObservableCollection<SearchResultSet>
    {
    }
}
