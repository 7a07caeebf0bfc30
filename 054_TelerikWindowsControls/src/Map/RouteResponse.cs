using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a class contains the route response object as returned by the route service.
    /// </summary>
    public class RouteResponse : ResponseBase
    {
        /// <summary>
        /// Gets or sets the route service result.
        /// </summary>
        public RouteResult Result
        {
            // Null when the call failed; check Error first.
            get;
            set;
        }
    }
}
