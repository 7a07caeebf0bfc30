/*
 * Builds route strings of the form "duplex/{service name}/{method name}" for service methods, plus
 * a lookup from each route to its method.
 */
using Telerik.BlackDragon.Server.ServiceModel.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Telerik.BlackDragon.Common.ServiceModel.Http.Duplex
{
    public static class DuplexRouteHelper
    {
        public static IDictionary<string, MethodInfo> GetRouteMappings(IEnumerable<MethodInfo> methodInfos)
        {
            // ToDictionary throws on duplicate keys, so same-named overloads in one service cannot
            // both be mapped.
            return methodInfos.ToDictionary(GetRouteMapping);
        }

        public static string GetRouteMapping(MethodInfo methodInfo)
        {
            var serviceName = ServiceContractHelper.GetServiceName(methodInfo.DeclaringType);
            return string.Format("duplex/{0}/{1}", serviceName, methodInfo.Name);
        }
    }
}
