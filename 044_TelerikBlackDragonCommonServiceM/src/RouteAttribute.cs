/*
 * Repeatable route template for interfaces, classes or methods, with settable Name and Order.
 */
using System;

namespace Telerik.BlackDragon.Common.ServiceModel.Http {
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class RouteAttribute : Attribute {
        public RouteAttribute(string template) {
            // Trailing slashes are stripped, so "items/{id}/" is stored as "items/{id}"; leading
            // slashes are kept.
            this.Template = template.TrimEnd('/');
        }

        public string Template { get; private set; }

        public string Name { get; set; }

        public int Order { get; set; }
    }
}
