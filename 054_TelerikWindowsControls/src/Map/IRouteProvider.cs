/*
 * Contract for asynchronous route calculation, either for a route request or from major roads,
 * with a single RoutingCompleted event.
 */
using System;

namespace Telerik.Windows.Controls.Map
{
    public interface IRouteProvider
    {
        event EventHandler<RoutingCompletedEventArgs> RoutingCompleted;

        void CalculateRouteAsync(RouteRequest request);

        void CalculateRoutesFromMajorRoadsAsync(MajorRoutesRequest request);
    }
}
