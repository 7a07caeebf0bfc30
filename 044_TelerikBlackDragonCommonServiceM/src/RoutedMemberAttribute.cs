/*
 * Property attribute that also serves as an IComplexRouteMemberInfo, exposing a settable Name and
 * Order.
 */
using System;

namespace Telerik.BlackDragon.Common.ServiceModel.Http {
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class RoutedMemberAttribute : Attribute, IComplexRouteMemberInfo {
        public string Name { get; set; }

        public int Order { get; set; }
    }
}
