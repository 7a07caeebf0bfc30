/*
 * Reports whether a method returns an IOperationSession, testing the first type GetUnderlyingTypes
 * yields for its return type.
 */
using System.Linq;
using System.Reflection;

namespace Telerik.BlackDragon.Common.ServiceModel.Http.Duplex {
    public static class DuplexHelper {
        public static bool IsSessionFactory(this MethodInfo method) {
            return typeof(IOperationSession).IsAssignableFrom(method.ReturnType.GetUnderlyingTypes().First());
        }
    }
}
