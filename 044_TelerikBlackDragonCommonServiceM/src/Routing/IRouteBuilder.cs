/*
 * Supplies routes computed from service types, either all at once or for one given service type.
 */
using System;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Common.ServiceModel.Http.Routing
{
    public interface IRouteBuilder
    {
        IEnumerable<Route> Routes { get; }

        IEnumerable<Route> GetRoutes(Type service);
    }
}
