using System.Collections.ObjectModel;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a collection of neighbourhoods inside a container.
    /// </summary>
    public class NeighborhoodCollection : ObservableCollection<Neighborhood>
    {
    }
}
