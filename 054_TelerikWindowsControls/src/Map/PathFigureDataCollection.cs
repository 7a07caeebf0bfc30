using System.Collections.ObjectModel;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a collection of PathFigureData objects.
    /// </summary>
    public class PathFigureDataCollection : ObservableCollection<PathFigureData>
    {
    }
}
