using System.Collections.Generic;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Provides information about a <see cref="InformationLayer.BackgroundItemsRequest"/> event.
    /// </summary>
    public class BackgroundItemsRequestEventArgs
    {
        internal BackgroundItemsRequestEventArgs(double minZoom, double maxZoom, Location upperLeft, Location lowerRight, string requestId)
        {
            this.MinZoom = minZoom;
            this.MaxZoom = maxZoom;
            this.UpperLeft = upperLeft;
            this.LowerRight = lowerRight;
            this.RequestId = requestId;
        }

        /// <summary>
        /// Gets the minimum zoom for which objects requested.
        /// </summary>
        /// <value>The min zoom.</value>
        public double MinZoom { get; internal set; }

        /// <summary>
        /// Gets the maximum zoom level for which objects are requested.
        /// </summary>
        /// <value>The max zoom.</value>
        public double MaxZoom { get; internal set; }

        /// <summary>
        /// Gets the upper left location of the area where objects should be requested.
        /// </summary>
        /// <value>The upper left.</value>
        public Location UpperLeft { get; internal set; }

        /// <summary>
        /// Gets the lower right location of the area where objects should be requested.
        /// </summary>
        /// <value>The lower right.</value>
        public Location LowerRight { get; internal set; }

        /// <summary>
        /// Gets the layer.
        /// </summary>
        /// <value>The layer.</value>
        public VirtualizationLayer Layer { get; internal set; }

        internal string RequestId { get; set; }

        internal IEnumerable<object> ReturnedObjects { get; set; }

        /// <summary>
        /// Completes the items request.
        /// </summary>
        /// <param name="items">The items.</param>
        public void CompleteItemsRequest(IEnumerable<object> items)
        {
            this.ReturnedObjects = items;
            // Layer must have been set before the handler calls this method. The returned items
            // are passed to the layer, together with this event's area and request id.
            this.Layer.AddItems(this);
        }

        /// <summary>
        /// Drops the references to the layer and the results so they can be collected.
        /// </summary>
        internal void Dispose()
        {
            this.Layer = null;
            this.ReturnedObjects = null;
        }
    }
}
