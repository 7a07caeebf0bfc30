using System.Collections.ObjectModel;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents strongly typed collections of GeometryData objects.
    /// </summary>
    public class GeometryDataCollection : ObservableCollection<GeometryData>
    {
    }
}
