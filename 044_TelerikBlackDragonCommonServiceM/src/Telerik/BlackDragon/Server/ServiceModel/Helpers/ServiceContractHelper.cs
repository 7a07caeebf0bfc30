/*
 * Picks a name for a service contract from the first RouteAttribute declared directly on the type.
 * It uses the attribute's Name if set, else its Template with placeholders stripped (so
 * "Orders/{id}" gives "Orders"), and otherwise falls back to the type's own name.
 */
using System;
using System.Linq;
using System.Reflection;
using Telerik.BlackDragon.Common.ServiceModel.Http;
using Telerik.BlackDragon.Common.ServiceModel.Http.Routing;

namespace Telerik.BlackDragon.Server.ServiceModel.Helpers
{
    public static class ServiceContractHelper
    {
        public static string GetServiceName(Type contractType)
        {
            var route = contractType.GetCustomAttributes<RouteAttribute>(false).FirstOrDefault();
            if (route != null && !string.IsNullOrEmpty(route.Name))
            {
                return route.Name;
            }

            if (route != null && !string.IsNullOrEmpty(route.Template))
            {
                return RouteHelper.StripRouteParameters(route.Template);
            }

            return contractType.Name;
        }
    }
}
