using System.Collections.ObjectModel;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a collection of Route objects.
    /// </summary>
    public class RouteResultCollection : ObservableCollection<RouteResult>
    {
    }
}
