using System.Collections.ObjectModel;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Presents a collection of objects of type MapPathFigure.
    /// </summary>
    public class MapPathFigureCollection : ObservableCollection<MapPathFigure>
    {
        /// <summary>
        /// Initializes a new instance of the MapPathFigureCollection class.
        /// </summary>
        public MapPathFigureCollection()
        {
        }
    }
}
