/*
 * Builds and caches routes for service types. Each route pairs one service-level RouteAttribute
 * with one public instance method and one of that method's RouteAttributes, and RouteHelper
 * creates each Route. Types passed to the constructor are built eagerly; GetRoutes adds others on
 * request. Each service's routes are sorted by the action route's Order.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System;

namespace Telerik.BlackDragon.Common.ServiceModel.Http.Routing
{
    public class RouteBuilder : IRouteBuilder
    {
        /// <summary>
        /// The values are deferred LINQ queries, so each enumeration reruns reflection and creates
        /// new Route objects; changes made to a returned Route do not persist.
        /// </summary>
        private readonly ConcurrentDictionary<Type, IEnumerable<Route>> routes;

        public IEnumerable<Route> Routes
        {
            get
            {
                // This flattens the sequences of every cached service into one sequence, with no
                // ordering across services.
                return this.routes.Values.SelectMany(values => values);
            }
        }

        public RouteBuilder(params Type[] services)
        {
            // ToDictionary throws ArgumentException if the same type is passed twice.
            this.routes = new ConcurrentDictionary<Type, IEnumerable<Route>>(services.ToDictionary(t => t, t => BuildServiceRoutes(t)));
        }

        public IEnumerable<Route> GetRoutes(Type service)
        {
            return this.routes.GetOrAddSafe(service, BuildServiceRoutes);
        }

        private static IEnumerable<Route> BuildServiceRoutes(Type service)
        {
            var actionMethods = service.GetMethods(BindingFlags.Instance | BindingFlags.Public).ToArray();
            // This is a cross join. For example, a service with two RouteAttributes and a method
            // with none gives that method two routes, one under each service template.
            var routes =
                from serviceRoute in GetRouteAttributes(service)
                from actionMethod in actionMethods
                from actionRoute in GetRouteAttributes(actionMethod)
                select RouteHelper.CreateRoute(serviceRoute, actionRoute, actionMethod);

            return routes.OrderBy(r => r.Order);
        }

        private static IEnumerable<RouteAttribute> GetRouteAttributes(Type type)
        {
            var contractRouteAttributes = type.GetCustomAttributes<RouteAttribute>().OrderBy(r => r.Order);
            // The fallback template removes every occurrence of "Service" and "Contract" from the
            // type name, so "OrderServiceContract" becomes "Order".
            var serviceNameRouteAttribute = new RouteAttribute(type.Name.Replace("Service", String.Empty).Replace("Contract", String.Empty));
            return contractRouteAttributes.DefaultIfEmpty(serviceNameRouteAttribute);
        }

        /// <summary>
        /// A Type argument binds to the overload above, so this overload only handles methods,
        /// whose default is an empty template.
        /// </summary>
        private static IEnumerable<RouteAttribute> GetRouteAttributes(MemberInfo memberInfo)
        {
            var actionRouteAttributes = memberInfo.GetCustomAttributes<RouteAttribute>().OrderBy(r => r.Order);
            return actionRouteAttributes.DefaultIfEmpty(new RouteAttribute(String.Empty));
        }
    }
}
