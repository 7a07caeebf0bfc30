namespace Telerik.Windows.Controls.Map
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// Collection of <see cref="MapGeometry"/> objects.
    /// </summary>
    public class MapGeometryCollection : ObservableCollection<MapGeometry>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MapGeometryCollection" /> class.
        /// </summary>
        public MapGeometryCollection()
        {
        }
    }
}
