/*
 * Gives access to non-public members of the System.Net.Http header types through reflection. The
 * static constructor compiles GetHeaderStrings once into a delegate, so each call costs a plain
 * delegate call. The other two helpers look up their member by name on every call. If a named
 * member is absent from the loaded System.Net.Http, the lookup returns null.
 */
namespace Telerik.BlackDragon.Client.ServerClient
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Net.Http.Headers;

    internal static class HttpHeadersExtensions
    {
        private static readonly Func<HttpHeaders, IEnumerable<KeyValuePair<string, string>>> getHeaderStrings;

        static HttpHeadersExtensions()
        {
            var headersParameter = Expression.Parameter(typeof(HttpHeaders), "headers");
            // A null MethodInfo makes Expression.Call throw ArgumentNullException. Inside a static
            // constructor this becomes a TypeInitializationException for any later use of the
            // class.
            var callExpression = Expression.Call(
                headersParameter,
                headersParameter.Type.GetMethod("GetHeaderStrings", BindingFlags.NonPublic | BindingFlags.Instance));
            getHeaderStrings = Expression
                .Lambda<Func<HttpHeaders, IEnumerable<KeyValuePair<string, string>>>>(
                    callExpression,
                    headersParameter)
                .Compile();
        }

        internal static bool IsSpecialValueSet<T>(this HttpHeaderValueCollection<T> header) where T : class
        {
            // The property is looked up again on each call and read from the given collection
            // instance.
            var propertyInfo = typeof(HttpHeaderValueCollection<T>).GetProperty("IsSpecialValueSet", BindingFlags.NonPublic | BindingFlags.Instance);
            return (bool)propertyInfo.GetValue(header);
        }

        internal static string GetHeaderStringWithoutSpecial<T>(this HttpHeaderValueCollection<T> header) where T : class
        {
            var methodInfo = typeof(HttpHeaderValueCollection<T>).GetMethod("GetHeaderStringWithoutSpecial", BindingFlags.NonPublic | BindingFlags.Instance);
            // The method takes no parameters, so it is invoked with a null argument array and its
            // result is cast to string.
            return (string)methodInfo.Invoke(header, null);
        }

        internal static IEnumerable<KeyValuePair<string, string>> GetHeaderStrings(this HttpHeaders headers)
        {
            return getHeaderStrings(headers);
        }
    }
}
