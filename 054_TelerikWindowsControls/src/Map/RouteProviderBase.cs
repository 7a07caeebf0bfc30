using System;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Base class for all <see cref="IRouteProvider"/>. Package its functionality in a re-usable way for all Route Providers.
    /// </summary>
    public abstract class RouteProviderBase : IRouteProvider
    {
        /// <summary>
        /// Indicates that an asynchronous routing operation has completed.
        /// </summary>
        public event EventHandler<RoutingCompletedEventArgs> RoutingCompleted;

        /// <summary>
        /// Providers may read map settings from this control when it is set.
        /// </summary>
        public RadMap MapControl { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RouteProviderBase"/> class.
        /// </summary>
        protected RouteProviderBase()
        {
        }

        /// <summary>
        /// Does nothing by default; derived providers override it and report through
        /// OnRoutingCompleted.
        /// </summary>
        public virtual void CalculateRouteAsync(RouteRequest request)
        {
            
        }

        public virtual void CalculateRoutesFromMajorRoadsAsync(MajorRoutesRequest request)
        {

        }

        /// <summary>
        /// Raises the <see cref="RouteProviderBase.RoutingCompleted"/> event.
        /// </summary>
        protected void OnRoutingCompleted(ResponseBase response)
        {
            // With no subscribers the response is dropped and no args are built.
            if (this.RoutingCompleted != null)
            {
                RoutingCompletedEventArgs args = new RoutingCompletedEventArgs() { Response = response };
                this.RoutingCompleted(this, args);
            }
        }
    }
}
