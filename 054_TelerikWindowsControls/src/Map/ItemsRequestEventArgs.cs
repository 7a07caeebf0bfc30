using System.Collections.Generic;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents the parameters for the ItemsRequest event of the DynamicLayer.
    /// </summary>
    public class ItemsRequestEventArgs
    {
        internal ItemsRequestEventArgs(double minZoom, double maxZoom, Location upperLeft, Location lowerRight, string square)
        {
            this.MinZoom = minZoom;
            this.MaxZoom = maxZoom;
            this.UpperLeft = upperLeft;
            this.LowerRight = lowerRight;
            this.Square = square;
        }

        /// <summary>
        /// Gets the minimum zoom of the map corresponding to the requested data.
        /// </summary>
        public double MinZoom { get; internal set; }
        /// <summary>
        /// Gets the maximum zoom of the map corresponding to the requested data.
        /// </summary>
        public double MaxZoom { get; internal set; }
        /// <summary>
        /// Gets the Location of the upper left corner of the requested data.
        /// </summary>
        public Location UpperLeft { get; internal set; }
        /// <summary>
        /// Gets the Location of the lower right corner of the requested data.
        /// </summary>
        public Location LowerRight { get; internal set; }

        internal string Square { get; set; }

        /// <summary>
        /// Gets the DynamicLayer that triggered the ItemsRequest event.
        /// </summary>
        public DynamicLayer Layer { get; internal set; }

        /// <summary>
        /// Provides the DynamicLayer with the requested items enumeration.
        /// </summary>
        /// <param name="items">The enumeration to be provided.</param>
        public void CompleteItemsRequest(IEnumerable<object> items)
        {
            // Layer is set by the caller after construction, and the items are filed under the
            // requested MinZoom and Square.
            this.Layer.AddItems(this.MinZoom, this.Square, items);
        }
    }
}
