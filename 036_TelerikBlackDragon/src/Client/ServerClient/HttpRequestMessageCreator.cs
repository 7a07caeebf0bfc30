/*
 * Builds outgoing HTTP requests from a reflected service method and its named arguments, and turns
 * error responses back into exceptions. CreateRequest looks up cached action info for the method
 * and gets the route template from the route builder. Each parameter, by its binding, then fills a
 * route placeholder, a query entry or the body; one body argument becomes the whole content and
 * several become multipart form data. The request then gets a streaming header, a timeout, a
 * purity flag, Accept types from the formatter that reads the return type, and headers from
 * providers looked up by header name. AsExceptionAsync deserializes a binary exception payload
 * through a binder that limits the loadable types, and wraps any other response in an exception.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.ServiceLocation;
using Telerik.BlackDragon.Common.ServiceModel.Http;
using Telerik.BlackDragon.Common.ServiceModel.Http.Formatting;
using Telerik.BlackDragon.Common.ServiceModel.Http.Routing;

namespace Telerik.BlackDragon.Client.ServerClient
{
    [SuppressMessage("Microsoft.Design", "CA1053:StaticHolderTypesShouldNotHaveConstructors")]
    public static class HttpRequestMessageCreator
    {
        /// <summary>
        /// One instance serves every call; GetUrlAndBody asks it for each action's route template.
        /// </summary>
        private static readonly IRouteBuilder routeBuilder = new RouteBuilder(new Type[0]);

        /// <summary>
        /// Used both to pick writers for body arguments and to pick the reader whose media types
        /// fill the Accept header.
        /// </summary>
        public static readonly MediaTypeFormatterCollection MediaTypeFormatters = GetFormatters();

        /// <summary>
        /// Keyed by method handle, so each method is reflected once; under concurrent calls
        /// GetOrAdd may run CreateActionInfo more than once, but only one result is stored.
        /// </summary>
        private static readonly ConcurrentDictionary<RuntimeMethodHandle, ReflectedHttpActionInfo> actionInfoCache =
            new ConcurrentDictionary<RuntimeMethodHandle, ReflectedHttpActionInfo>();

        /// <summary>
        /// Computes one header value from the call's arguments; implementations are resolved by
        /// header name through the service locator.
        /// </summary>
        private interface IHeaderProvider
        {
            string GetValue(IDictionary<string, object> arguments);
        }

        [Export("X-Welmelin-SolutionSpace", typeof(IHeaderProvider))]
        private class SolutionSpaceInitializer : IHeaderProvider
        {
            /// <summary>
            /// Takes the solution space name of the first argument implementing ISolutionSpaceInfo,
            /// or null when none does, in which case AddHeadersFromHeaderProviders skips the
            /// header.
            /// </summary>
            public string GetValue(IDictionary<string, object> arguments)
            {
                var info = arguments.Values
                    .OfType<ISolutionSpaceInfo>()
                    .Select(info1 => info1.SolutionSpaceName)
                    .FirstOrDefault();

                return info;
            }
        }

        private sealed class ExceptionSerializationBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // The lookup does not throw, so a type that cannot be found falls through to the
                // same SerializationException as a disallowed one; AsExceptionAsync then returns
                // that exception.
                var type = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName), false);
                if (type != null && IsAllowed(type))
                {
                    return type;
                }

                throw new SerializationException(string.Format(CultureInfo.InvariantCulture, "Type '{0}' is not allowed.", typeName));
            }

            /// <summary>
            /// Exceptions, and the values they carry: their Data dictionary and collections of
            /// plain values, such as the project errors of a SolutionException.
            /// </summary>
            private static bool IsAllowed(Type type)
            {
                // Arrays are judged by their innermost element type, so string[][] is checked as
                // string.
                while (type.IsArray)
                {
                    type = type.GetElementType();
                }

                if (typeof(Exception).IsAssignableFrom(type) || type.IsPrimitive || type == typeof(string))
                {
                    return true;
                }

                // Any other type is accepted only from the core library's System.Collections or
                // System.Collections.Generic namespaces, such as Hashtable or List<string>.
                return type.Assembly == typeof(object).Assembly && (type.Namespace == "System.Collections" || type.Namespace == "System.Collections.Generic");
            }
        }

        private static readonly MediaTypeHeaderValue anyMediaType = new MediaTypeHeaderValue("*/*");

        public static async Task<Exception> AsExceptionAsync(this HttpResponseMessage response)
        {
            Exception exception;
            // Only content typed exactly as the exception media type is deserialized; anything
            // else, including a response without content, becomes an HttpRequestExtendedException
            // around the response.
            if (response.Content != null && KnownMediaTypes.WelmelinException.Equals(response.Content.Headers.ContentType))
            {
                try
                {
                    using (var stream = await response.Content.ReadAsStreamAsync().OnDefaultScheduler())
                    {
                        var formatter = new BinaryFormatter { Binder = new ExceptionSerializationBinder() };
                        exception = (Exception) formatter.Deserialize(stream);
                    }
                }
                catch (Exception ex)
                {
                    // A failure while reading or deserializing is returned as the result instead
                    // of being thrown, so the caller receives an exception object either way.
                    exception = ex;
                }
            }
            else
            {
                exception = new HttpRequestExtendedException(response);
            }

            return exception;
        }

        /// <summary>
        /// The arguments must hold an entry for every parameter name of the action, since
        /// GetUrlAndBody reads them by indexer without checking.
        /// </summary>
        public static HttpRequestMessage CreateRequest(MethodInfo methodInfo, IDictionary<string, object> arguments)
        {
            var actionInfo = actionInfoCache.GetOrAdd(methodInfo.MethodHandle, CreateActionInfo);
            var urlAndBody = GetUrlAndBody(actionInfo, arguments);

            var request = new HttpRequestMessage(actionInfo.HttpMethod, urlAndBody.Item1)
            {
                Content = GetRequestContent(urlAndBody.Item2),
            };

            // Content is StreamContent only when the sole body argument is a Stream; a stream
            // inside multipart content does not add this header.
            if (request.Content is StreamContent)
            {
                request.Headers.Add("X-Transfer-Mode", "Stream");
            }

            // SingleOrDefault throws if more than one TimeoutAttribute is found.
            var timeoutAttribute = actionInfo.GetCustomAttributes<TimeoutAttribute>().SingleOrDefault();
            if (timeoutAttribute != null)
            {
                request.SetTimeout(timeoutAttribute.Timeout);
            }

            if (actionInfo.GetCustomAttributes<PureAttribute>().Any())
            {
                request.SetIsPure(true);
            }

            if (actionInfo.ReturnType != null)
            {
                // The Accept header lists every media type of the first formatter able to read the
                // return type.
                var reader = MediaTypeFormatters.FindReader(actionInfo.ReturnType, anyMediaType);
                foreach (var mediaType in reader.SupportedMediaTypes)
                {
                    request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(mediaType.MediaType));
                }
            }

            AddHeadersFromHeaderProviders(request.Headers, methodInfo, arguments);

            return request;
        }

        public static void AddHeadersFromHeaderProviders(HttpRequestHeaders headers, MethodInfo methodInfo, IDictionary<string, object> arguments)
        {
            // Only attributes declared on the method itself are read, and headers whose value is
            // null or empty are dropped, so a provider can leave its header out by returning null.
            var customHeaders = methodInfo.GetCustomAttributes(false)
                .OfType<RequestHeaderAttribute>()
                .Select(attribute => GetHeaderForHeaderProvider(attribute, arguments))
                .Where(header => !String.IsNullOrEmpty(header.Value));
            foreach (var header in customHeaders)
            {
                headers.Add(header.Key, header.Value);
            }
        }

        private static MediaTypeFormatterCollection GetFormatters()
        {
            var result = new MediaTypeFormatterCollection();
            // Inserting at index i places the known formatters, in their own order, ahead of the
            // collection's default formatters, so FindReader and FindWriter try them first.
            for (int i = 0; i < KnownFormatters.Formatters.Length; i++)
            {
                result.Insert(i, KnownFormatters.Formatters[i]);
            }

            return result;
        }

        private static KeyValuePair<string, string> GetHeaderForHeaderProvider(RequestHeaderAttribute headerProviderAttribute, IDictionary<string, object> arguments)
        {
            var headerKey = headerProviderAttribute.HeaderName;
            // The header name doubles as the export contract name of the provider, as on
            // SolutionSpaceInitializer.
            var headerProvider = ServiceLocator.Current.GetInstance<IHeaderProvider>(headerKey);
            var headerValue = headerProvider.GetValue(arguments);

            return new KeyValuePair<string, string>(headerKey, headerValue);
        }

        private static ReflectedHttpActionInfo CreateActionInfo(RuntimeMethodHandle methodHandle)
        {
            var method = (MethodInfo)MethodBase.GetMethodFromHandle(methodHandle);
            var actionInfo = new ReflectedHttpActionInfo(method);
            return actionInfo;
        }

        private static Tuple<Uri, Dictionary<ReflectedHttpParameterInfo, object>> GetUrlAndBody(ReflectedHttpActionInfo actionInfo, IDictionary<string, object> arguments)
        {
            // Example: template "projects/{id}/files/{*path}" with id 5 and path "a/b c" gives
            // "api/projects/5/files/a/b%20c".
            var route = routeBuilder.GetRoute(actionInfo);
            string urlTemplate = route.Template;
            var parameters = actionInfo.GetParameters();

            var queryArguments = new NameValueCollection();
            var bodyArguments = new Dictionary<ReflectedHttpParameterInfo, object>();

            for (int i = 0; i < parameters.Count; i++)
            {
                var parameter = parameters[i];
                // The switch sends any binding other than route or query to the body, including
                // values outside the named cases.
                var argument = arguments[parameter.ParameterName];

                switch (parameter.Binding)
                {
                    case ParameterBinding.FromRoute:
                        urlTemplate = BindParameter(urlTemplate, parameter, argument);
                        break;
                    case ParameterBinding.FromQuery:
                        AddQueryArgument(parameter, argument, queryArguments);
                        break;
                    case ParameterBinding.FromBody:
                    default:
                        bodyArguments.Add(parameter, argument);
                        break;
                }
            }

            // The result is a relative URI starting with "api/", followed by the bound template
            // and any query string.
            var uriBuilder = new StringBuilder("api").AppendFormat("/{0}", urlTemplate);

            if (queryArguments.Count > 0)
            {
                uriBuilder.Append(ToQueryString(queryArguments));
            }

            var uri = new Uri(uriBuilder.ToString(), UriKind.Relative);
            return Tuple.Create(uri, bodyArguments);
        }

        private static HttpContent GetRequestContent(IDictionary<ReflectedHttpParameterInfo, object> bodyArguments)
        {
            // With no body arguments the request carries no content.
            if (bodyArguments == null || bodyArguments.Count == 0)
            {
                return null;
            }

            if (bodyArguments.Count == 1)
            {
                var item = bodyArguments.First();
                return CreateParameterContent(item.Key, item.Value);
            }

            var content = new MultipartFormDataContent();
            foreach (var item in bodyArguments)
            {
                // Each part is named after its parameter so the parts can be told apart.
                content.Add(CreateParameterContent(item.Key, item.Value), item.Key.ParameterName);
            }

            return content;
        }

        private static HttpContent CreateParameterContent(ReflectedHttpParameterInfo parameterInfo, object value)
        {
            var stream = value as Stream;
            // Streams are sent as they are, with the stream formatter's media type, instead of
            // going through a writer.
            if (stream != null)
            {
                var streamContent = new StreamContent(stream);
                streamContent.Headers.ContentType = Telerik.BlackDragon.Common.ServiceModel.Http.Formatting.StreamFormatter.MediaType;
                var length = streamContent.Headers.ContentLength;
                return streamContent;
            }

            // The writer is chosen by the declared parameter type, not by the runtime type of the
            // value.
            var formatter = MediaTypeFormatters.FindWriter(parameterInfo.ParameterType, anyMediaType);
            return new ObjectContent(parameterInfo.ParameterType, value, formatter);
        }

        private static string BindParameter(string urlTemplate, ReflectedHttpParameterInfo parameterDescriptor, object argument)
        {
            // A complex route parameter is spread over its properties: each pair gives a property,
            // read from the argument, and a name that is used before the property's own name.
            var parameterInfos = parameterDescriptor.ParameterType.GetComplexTypeParameterInfo();
            if (parameterInfos.Any())
            {
                foreach (var parameterInfo in parameterInfos)
                {
                    var parameterName = parameterInfo.Item2.Name ?? parameterInfo.Item1.Name;
                    var parameterValue = parameterInfo.Item1.GetValue(argument, null);
                    urlTemplate = BindParameter(urlTemplate, parameterName, parameterValue);
                }
            }
            else
            {
                urlTemplate = BindParameter(urlTemplate, parameterDescriptor.ParameterName, argument);
            }

            return urlTemplate;
        }

        private static string BindParameter(string urlTemplate, string parameterName, object parameterValue)
        {
            // A catch-all "{*name}" keeps slashes as path segments, while a plain "{name}" is
            // escaped as one segment, so "a/b" becomes "/a%2Fb". Names are matched
            // case-insensitively, and a name missing from the template leaves it unchanged.
            var pathPattern = GetRoutePathPattern(parameterName);
            if (urlTemplate.Contains(pathPattern, StringComparison.InvariantCultureIgnoreCase))
            {
                var replacement = GetEscapedPathString(parameterValue);
                urlTemplate = urlTemplate.Replace(pathPattern, replacement, StringComparison.InvariantCultureIgnoreCase);
            }

            var bindPattern = GetRouteBindPattern(parameterName);
            if (urlTemplate.Contains(bindPattern, StringComparison.InvariantCultureIgnoreCase))
            {
                var replacement = GetEscapedBindString(parameterValue);
                urlTemplate = urlTemplate.Replace(bindPattern, replacement, StringComparison.InvariantCultureIgnoreCase);
            }

            return urlTemplate;
        }

        private static void AddQueryArgument(ReflectedHttpParameterInfo parameterDescriptor, object parameterValue, NameValueCollection queryArguments)
        {
            var key = GetInvariantUriEscapedString(parameterDescriptor.ParameterName);

            var parameterType = parameterDescriptor.ParameterType;
            // Strings are enumerable but are handled as single values; other enumerables add one
            // entry per element, so ids [1, 2] becomes "ids=1&ids=2", and a null collection adds
            // nothing.
            bool isEnumerableParameter = typeof(IEnumerable).IsAssignableFrom(parameterType);
            bool isStringParameter = !parameterType.Equals(typeof(string));
            if (isEnumerableParameter && isStringParameter)
            {
                var values = parameterValue as IEnumerable;
                if (values != null)
                {
                    foreach (var value in values)
                    {
                        queryArguments.Add(key, GetInvariantUriEscapedString(value));
                    }
                }
            }
            else
            {
                var parameterInfo = parameterDescriptor.ParameterInfo;
                bool hasDefaultValue = parameterInfo.HasDefaultValue;
                // A value equal to its declared default is left out of the query; a parameter
                // without a default is always sent, and null formats as an empty value, giving
                // "key=".
                bool isDefaultValue = Equals(parameterValue, parameterInfo.DefaultValue);
                if (!hasDefaultValue || !isDefaultValue)
                {
                    var value = GetInvariantUriEscapedString(parameterValue);
                    queryArguments.Add(key, value);
                }
            }
        }

        private static string GetRoutePathPattern(string parameterName)
        {
            string pathPattern = string.Format("/{{*{0}}}", parameterName);
            return pathPattern;
        }

        private static string GetEscapedPathString(object parameterValue)
        {
            var value = Convert.ToString(parameterValue, CultureInfo.InvariantCulture);
            // Empty segments are dropped, so "/a//b/" becomes "/a/b", and a null or empty value
            // gives "/".
            var splittedValue = value.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            var escapedValue = splittedValue.Select(Uri.EscapeDataString);
            var path = string.Join("/", escapedValue);
            return string.Format("/{0}", path);
        }

        private static string GetRouteBindPattern(string parameterName)
        {
            string bindPattern = string.Format("/{{{0}}}", parameterName);
            return bindPattern;
        }

        private static string GetEscapedBindString(object parameterValue)
        {
            // Unlike the catch-all form, the whole value is escaped as a single segment, so any
            // slash in it is encoded.
            var value = Convert.ToString(parameterValue, CultureInfo.InvariantCulture);
            var escapedValue = Uri.EscapeDataString(value);
            return String.Format("/{0}", escapedValue);
        }

        private static string GetInvariantUriEscapedString(object value)
        {
            // Formatting with the invariant culture keeps 1.5 as "1.5" whatever the thread culture
            // is.
            var stringValue = string.Format(CultureInfo.InvariantCulture, "{0}", value);
            var escapedString = Uri.EscapeDataString(stringValue);
            return escapedString;
        }

        private static string ToQueryString(NameValueCollection queryArguments)
        {
            // Keys and values are already escaped; repeated keys expand to one pair per value, so
            // the collection gives "?a=1&ids=1&ids=2".
            var escapedArguments = queryArguments.AllKeys
                .SelectMany(key => queryArguments.GetValues(key), (key, value) => string.Format("{0}={1}", key, value));
            var queryString = string.Format("{0}{1}", '?', string.Join("&", escapedArguments.ToArray()));
            return queryString;
        }
    }
}
