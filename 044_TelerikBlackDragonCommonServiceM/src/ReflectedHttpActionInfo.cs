/*
 * Wraps a reflected service method and derives the three things routing needs from it: the route
 * template, the HTTP verb, and the payload type of the result. The constructor computes all three
 * at once. The verb comes from an HttpMethodAttribute, else from a conventional name prefix, else
 * POST. The template comes from the first RouteAttribute, or is empty. Attributes and parameter
 * wrappers are cached in Lazy fields, and the getters hand them out wrapped in Collection objects
 * over read-only views, so Add or Remove on a result throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Common.ServiceModel.Http
{
    public class ReflectedHttpActionInfo
    {
        private readonly MethodInfo method;
        /// <summary>
        /// Although this is declared Lazy, it is loaded during construction, because template and
        /// verb detection read attributes; only the parameters list stays deferred until
        /// GetParameters is first called.
        /// </summary>
        private Lazy<Object[]> customAttributes;
        private Lazy<List<ReflectedHttpParameterInfo>> parameters;

        public MethodInfo MethodInfo
        {
            get { return this.method; }
        }

        public virtual string RouteTemplate { get; private set; }

        public HttpMethod HttpMethod { get; private set; }

        public Type ReturnType { get; private set; }

        public ReflectedHttpActionInfo(MethodInfo method)
        {
            this.method = method;
            this.Initialize();
        }

        public virtual Collection<T> GetCustomAttributes<T>()
        {
            // A new filtered list is built from the cached attributes on each call, so every
            // caller gets its own list.
            var customAttributeCollection = new ReadOnlyCollection<T>(this.customAttributes.Value.OfType<T>().ToList());
            return new Collection<T>(customAttributeCollection);
        }

        public virtual Collection<ReflectedHttpParameterInfo> GetParameters()
        {
            // Unlike GetCustomAttributes, this wraps the cached list itself rather than a new one,
            // so every caller sees the same ReflectedHttpParameterInfo instances.
            var parameterCollection = new ReadOnlyCollection<ReflectedHttpParameterInfo>(this.parameters.Value);
            return new Collection<ReflectedHttpParameterInfo>(parameterCollection);
        }

        private void Initialize()
        {
            this.customAttributes = new Lazy<object[]>(() => this.method.GetCustomAttributes(true));
            this.parameters = new Lazy<List<ReflectedHttpParameterInfo>>(() => this.method.GetParameters().Select(p => new ReflectedHttpParameterInfo(p)).ToList());

            // These calls must come after the Lazy fields are assigned, because the helpers read
            // custom attributes; if they ran first, they would dereference a null field.
            this.RouteTemplate = this.GetRouteTemplate();
            this.HttpMethod = this.GetHttpMethod();
            this.ReturnType = this.GetReturnType();
        }

        private HttpMethod GetHttpMethod()
        {
            // An explicit attribute always wins over the name convention.
            var httpMethodAttribute = this.GetCustomAttributes<HttpMethodAttribute>().FirstOrDefault();
            if (httpMethodAttribute != null)
            {
                return httpMethodAttribute.Method;
            }

            // This takes the first verb in array order that prefixes the method name, ignoring
            // case, so "GetOrder" maps to GET and "deleteItem" maps to DELETE. A name such as
            // "Postpone" also matches POST.
            var conventionMethod = supportedHttpMethodsByConvention.Where(method => this.method.Name.StartsWithOrdinalIgnoreCase(method.Method)).FirstOrDefault();
            if (conventionMethod != null)
            {
                return conventionMethod;
            }

            // A method whose name matches no verb, such as "Sync", is treated as POST.
            return HttpMethod.Post;
        }

        private string GetRouteTemplate()
        {
            var routeAttribute = this.GetCustomAttributes<RouteAttribute>().FirstOrDefault();
            if (routeAttribute != null)
            {
                return routeAttribute.Template;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Unwraps async results and maps "no value" to null. For example, Task&lt;Order&gt; gives
        /// Order, while a plain Task or void gives null, and a synchronous string method gives
        /// string.
        /// </summary>
        private Type GetReturnType()
        {
            var returnType = this.method.ReturnType;
            if (typeof(Task).IsAssignableFrom(returnType))
            {
                if (returnType.IsGenericType && typeof(Task<>).IsAssignableFrom(returnType.GetGenericTypeDefinition()))
                {
                    return returnType.GetGenericArguments()[0];
                }
                else
                {
                    return null;
                }
            }
            else
            {
                if (returnType == typeof(void))
                {
                    return null;
                }
                else
                {
                    return returnType;
                }
            }
        }

        /// <summary>
        /// The array order decides which verb wins in the prefix search. PATCH is constructed from
        /// its name, while the other verbs come from the HttpMethod properties.
        /// </summary>
        static readonly HttpMethod[] supportedHttpMethodsByConvention = new HttpMethod[]{HttpMethod.Get, HttpMethod.Post, HttpMethod.Put, HttpMethod.Delete, new HttpMethod("PATCH")};
    }
}
