using System.Collections.ObjectModel;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Presents a collection of objects of type MapPathSegment.
    /// </summary>
    public class MapPathSegmentCollection : ObservableCollection<MapPathSegment>
    {
        /// <summary>
        /// Initializes a new instance of the MapPathSegmentCollection class.
        /// </summary>
        public MapPathSegmentCollection() 
        {
        }
    }
}
