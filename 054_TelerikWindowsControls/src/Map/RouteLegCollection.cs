using System.Collections.ObjectModel;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a collection of RouteLeg objects.
    /// </summary>
    public class RouteLegCollection : ObservableCollection<RouteLeg>
    {
    }
}
