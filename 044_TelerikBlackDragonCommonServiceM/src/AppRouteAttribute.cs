/*
 * Interface-level route that puts apps/{appId}/ before the given template, so "/users" becomes
 * template "apps/{appId}/users" and name "apps/users".
 */
using System;

namespace Telerik.BlackDragon.Common.ServiceModel.Http {
    [AttributeUsage(AttributeTargets.Interface, AllowMultiple = false, Inherited = false)]
    public class AppRouteAttribute : RouteAttribute {
        public const string RoutePrefix = "apps/{appId}/";

        public AppRouteAttribute(string template)
            : base(RoutePrefix + template.TrimStart('/')) {
            this.Name = "apps/" + template.TrimStart('/');
        }
    }
}
