using System.Collections.ObjectModel;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents collection of zoom grids for scatter map line series.
    /// </summary>
    public class ZoomGridListCollection : ObservableCollection<ZoomGrid>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ZoomGridListCollection"/> class.
        /// </summary>
        public ZoomGridListCollection()
        {
        }
    }
}
