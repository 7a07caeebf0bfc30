using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a grid with a specific cell size for a single zoom level
    /// </summary>
    public class ZoomLevelGrid : DependencyObject
    {
        /// <summary>
        /// Defaults of 256 by 256 cells and MinZoom 1 apply to grids built with the parameterless
        /// constructor. The one-argument constructor passes the same 256 by 256.
        /// </summary>
        private static readonly DependencyProperty CellWidthProperty = DependencyProperty.Register("CellWidth", typeof(int), typeof(ZoomLevelGrid), new PropertyMetadata(256));
        private static readonly DependencyProperty CellHeightProperty = DependencyProperty.Register("CellHeight", typeof(int), typeof(ZoomLevelGrid), new PropertyMetadata(256));
        private static readonly DependencyProperty MinZoomProperty = DependencyProperty.Register("MinZoom", typeof(int), typeof(ZoomLevelGrid), new PropertyMetadata(1));

        /// <summary>
        /// Initializes a new instance of the ZoomLevelGrid class. 
        /// </summary>
        public ZoomLevelGrid()
        { }

        /// <summary>
        /// Initializes a new instance of the ZoomLevelGrid class.
        /// </summary>
        /// <param name="zoom">The level of zoom this grid will apply to.</param>
        public ZoomLevelGrid(int zoom)
            : this(zoom, 256, 256)
        { }

        /// <summary>
        /// Initializes a new instance of the ZoomLevelGrid class.
        /// </summary>
        /// <param name="zoom">The level of zoom this grid will apply to.</param>
        /// <param name="cellWidth">The cell width when using this grid.</param>
        /// <param name="cellHeight">The cell height when using this grid.</param>
        public ZoomLevelGrid(int zoom, int cellWidth, int cellHeight)
        {
            // No range check is made: zero or negative sizes and zoom levels are stored as given.
            this.CellWidth = cellWidth;
            this.CellHeight = cellHeight;
            this.MinZoom = zoom;
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets the CellWidth member.
        /// </summary>
        /// <value>The cell width.</value>
        public int CellWidth
        {
            // When the value has not been set, the getter returns the metadata default registered
            // above.
            get { return (int)this.GetValue(CellWidthProperty); }
            set { this.SetValue(CellWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the CellHeight member.
        /// </summary>
        /// <value>The cell height.</value>
        public int CellHeight
        {
            get { return (int)this.GetValue(CellHeightProperty); }
            set { this.SetValue(CellHeightProperty, value); }
        }

        /// <summary>
        /// Gets or sets the MinZoom member.
        /// </summary>
        /// <value>The minium zoom level this grid applies to.</value>
        public int MinZoom
        {
            get { return (int)this.GetValue(MinZoomProperty); }
            set { this.SetValue(MinZoomProperty, value); }
        }

        #endregion
    }
}
