/*
 * Repeatable method attribute naming one request header per instance, so a method may list several
 * header names; not inherited.
 */
using System;

namespace Telerik.BlackDragon.Common.ServiceModel.Http {
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = false)]
    public class RequestHeaderAttribute : Attribute {
        public RequestHeaderAttribute(string headerName) {
            this.HeaderName = headerName;
        }

        public string HeaderName { get; private set; }
    }
}
