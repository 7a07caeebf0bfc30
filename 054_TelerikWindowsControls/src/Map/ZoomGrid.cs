using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents zoom grid.
    /// </summary>
    public class ZoomGrid : DependencyObject
    {
        /// <summary>
        /// Identifies the <see cref="LatitudesCount"/> property.
        /// </summary>
        private static readonly DependencyProperty LatitudesCountProperty = DependencyProperty.RegisterAttached(
            "LatitudesCount", typeof(int), typeof(ZoomGrid), new PropertyMetadata(0));

        /// <summary>
        /// Identifies the <see cref="LongitudesCount"/> property.
        /// </summary>
        private static readonly DependencyProperty LongitudesCountProperty = DependencyProperty.RegisterAttached(
            "LongitudesCount", typeof(int), typeof(ZoomGrid), new PropertyMetadata(0));

        /// <summary>
        /// Identifies the <see cref="MinZoom"/> property.
        /// </summary>
        private static readonly DependencyProperty MinZoomProperty = DependencyProperty.RegisterAttached(
            "MinZoom", typeof(int), typeof(ZoomGrid), new PropertyMetadata(1));

        /// <summary>
        /// Initializes a new instance of the <see cref="ZoomGrid"/> class. Creates empty instance.
        /// </summary>
        public ZoomGrid()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ZoomGrid"/> class. Creates instance with propereties.
        /// </summary>
        /// <param name="latitudes">Latitude's count.</param>
        /// <param name="longitudes">Longitude's count.</param>
        /// <param name="zoom">Minimum zoom.</param>
        public ZoomGrid(int latitudes, int longitudes, int zoom)
        {
            // Values are stored as given, with no check for negative counts or zoom.
            this.LatitudesCount = latitudes;
            this.LongitudesCount = longitudes;
            this.MinZoom = zoom;
        }

        /// <summary>
        /// Gets or sets latitudes count. 
        /// </summary>
        public int LatitudesCount
        {
            // The counts default to 0 when not set.
            get { return (int)this.GetValue(LatitudesCountProperty); }
            set { this.SetValue(LatitudesCountProperty, value); }
        }

        /// <summary>
        /// Gets or sets longitudes count.
        /// </summary>
        public int LongitudesCount
        {
            get { return (int)this.GetValue(LongitudesCountProperty); }
            set { this.SetValue(LongitudesCountProperty, value); }
        }

        /// <summary>
        /// Gets or sets minimum zoom.
        /// </summary>
        public int MinZoom
        {
            // Defaults to 1 when not set, unlike the two counts, which default to 0.
            get { return (int)this.GetValue(MinZoomProperty); }
            set { this.SetValue(MinZoomProperty, value); }
        }
    }
}
