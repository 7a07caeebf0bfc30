using System;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Provides data for the RoutingCompleted event.
    /// </summary>
    public class RoutingCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the response object as returned by the route service.
        /// </summary>
        public ResponseBase Response
        {
            // Cast to RouteResponse or MajorRoutesResponse depending on the request type.
            get;
            set;
        }
    }
}
