using System.ComponentModel;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents various route options.
    /// </summary>
    public class RouteOptions
    {
        /// <summary>
        /// Initializes a new instance of the RouteOptions class.
        /// </summary>
        public RouteOptions()
        {
            // These defaults match the DefaultValue attributes below; change both together so
            // designers and serializers stay consistent.
            this.Mode = TravelMode.Driving;
            this.Optimization = RouteOptimization.MinimizeTime;
            // With None, the response has no route path and RouteResult.RoutePath stays null.
            this.RoutePathType = RoutePathType.None;
            this.TrafficUsage = TrafficUsage.None;
        }

        /// <summary>
        /// Gets or sets the mode of transport to use when calculating a route.
        /// </summary>
        [DefaultValue(TravelMode.Driving)]
        public TravelMode Mode
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a route optimization type.
        /// </summary>
        [DefaultValue(RouteOptimization.MinimizeTime)]
        public RouteOptimization Optimization
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value describing the precision of the route path.
        /// </summary>
        [DefaultValue(RoutePathType.None)]
        public RoutePathType RoutePathType
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value describing the traffic details on route which should be included in response.
        /// </summary>
        [DefaultValue(Telerik.Windows.Controls.Map.TrafficUsage.None)]
        public TrafficUsage TrafficUsage
        {
            get;
            set;
        }
    }
}
