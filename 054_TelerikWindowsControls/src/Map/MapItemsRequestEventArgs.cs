namespace Telerik.Windows.Controls.Map
{
    using System.Collections.Generic;

    /// <summary>
    /// EventData for a MapItemsRequest
    /// </summary>
    public class MapItemsRequestEventArgs
    {
        /// <summary>
        /// Layer is not set here. It must be assigned before CompleteItemsRequest is called.
        /// </summary>
        internal MapItemsRequestEventArgs(double minZoom, double maxZoom, Location upperLeft, Location lowerRight, string requestId)
        {
            this.MinZoom = minZoom;
            this.MaxZoom = maxZoom;
            this.UpperLeft = upperLeft;
            this.LowerRight = lowerRight;
            // Region is built from the same two corners as UpperLeft and LowerRight. It is not
            // updated when those setters are used later.
            this.Region = new LocationRect(upperLeft, lowerRight);
            this.RequestId = requestId;
        }

        /// <summary>
        /// Gets the minimum zoom level that the request was made for
        /// </summary>
        public double MinZoom { get; internal set; }

        /// <summary>
        /// Gets the maximum zoom level that the requests was made for
        /// </summary>
        public double MaxZoom { get; internal set; }

        /// <summary>
        /// Gets the upper left point of the request rectangle
        /// </summary>
        public Location UpperLeft { get; internal set; }

        /// <summary>
        /// Gets the lower right point of the request rectangle
        /// </summary>
        public Location LowerRight { get; internal set; }

        /// <summary>
        /// Gets the Region of location info of the request
        /// </summary>
        public LocationRect Region { get; internal set; }

        /// <summary>
        /// Gets the layer that the request originated from
        /// </summary>
        public VisualizationLayer Layer { get; internal set; }

        /// <summary>
        /// Gets unique identificator for this request
        /// </summary>
        internal string RequestId { get; set; }

        /// <summary>
        /// Gets the IEnumerable that will be added if this request is shown to be
        /// valid
        /// </summary>
        internal IEnumerable<object> ReturnedObjects { get; set; }

        /// <summary>
        /// Sets the IEnumerable that will be added if the request is valid. This
        /// marks the request as completed.
        /// </summary>
        /// <param name="items">The items to be added to the MapItemsCollection</param>
        public void CompleteItemsRequest(IEnumerable<object> items)
        {
            // The layer reads ReturnedObjects from this instance, so they must be stored before
            // AddItems runs.
            this.ReturnedObjects = items;
            // This needs a live Layer. Once Dispose has run, Layer is null and this call throws.
            this.Layer.AddItems(this);
        }

        /// <summary>
        /// Releases the required objects and prepares to be destroyed
        /// </summary>
        internal void Dispose()
        {
            // This drops references so that a retained request keeps neither the layer nor the
            // returned items alive.
            this.Layer = null;
            this.ReturnedObjects = null;
        }
    }
}
