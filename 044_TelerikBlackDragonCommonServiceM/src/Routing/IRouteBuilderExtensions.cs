/*
 * Finds an action's route among those built for its declaring type by matching method signature
 * strings, and returns null when none matches.
 */
using System.Linq;

namespace Telerik.BlackDragon.Common.ServiceModel.Http.Routing {
    public static class IRouteBuilderExtensions {
        public static Route GetRoute(this IRouteBuilder routeBuilder, ReflectedHttpActionInfo actionInfo) {
            return routeBuilder.GetRoutes(actionInfo.MethodInfo.DeclaringType).FirstOrDefault(r => r.ActionInfo.MethodInfo.ToString() == actionInfo.MethodInfo.ToString());
        }
    }
}
