/*
 * Repeatable method attribute that stores an HTTP method upper-cased with the invariant culture,
 * so "get" yields the GET method.
 */
using System;
using System.Net.Http;

namespace Telerik.BlackDragon.Common.ServiceModel.Http {
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
    public class HttpMethodAttribute : Attribute {
        public HttpMethod Method { get; private set; }

        public HttpMethodAttribute(string method) {
            this.Method = new HttpMethod(method.ToUpperInvariant());
        }
    }
}
