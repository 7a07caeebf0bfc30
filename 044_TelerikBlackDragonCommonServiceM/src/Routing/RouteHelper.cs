/*
 * Builds Route objects from a service RouteAttribute, an action RouteAttribute and the action
 * method. Session-factory methods get duplex routes: their placeholders are stripped and no HTTP
 * verb is set. Other methods get HTTP routes, where route-bound parameters are appended as path
 * placeholders and query-bound parameters are appended as a query string in CompleteTemplate only.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Telerik.BlackDragon.Common.ServiceModel.Http.Duplex;

namespace Telerik.BlackDragon.Common.ServiceModel.Http.Routing
{
    internal static class RouteHelper
    {
        private const string WildcardRoutePlaceholderStartingSegment = "/{*";
        private const string RoutePlaceholderStartingSegment = "/{";

        private static readonly Lazy<Regex> placeholderPattern = new Lazy<Regex>(() => new Regex(@"/*?{(.*?)}", RegexOptions.Compiled));

        internal static Route CreateRoute(RouteAttribute serviceRoute, RouteAttribute actionRoute, MethodInfo actionMethod)
        {
            if (actionMethod.IsSessionFactory())
            {
                return CreateDuplexRoute(serviceRoute, actionRoute, actionMethod);
            }

            return CreateHttpRoute(serviceRoute, actionRoute, actionMethod);
        }

        internal static Route CreateDuplexRoute(RouteAttribute serviceRoute, RouteAttribute actionRoute, MethodInfo actionMethod)
        {
            // An action with no template is addressed by its method name, so "Orders/{tenant}"
            // with a method named Watch becomes "Orders/{tenant}/Watch" and then "Orders/Watch".
            var actionName = String.IsNullOrEmpty(actionRoute.Template) ? actionMethod.Name : actionRoute.Template;
            var templateString = StripRouteParameters(String.Format("{0}/{1}", serviceRoute.Template, actionName));
            return new Route
            {
                Template = templateString,
                CompleteTemplate = templateString,
                ActionInfo = new ReflectedHttpActionInfo(actionMethod),
                IsDuplex = true,
                Order = actionRoute.Order
            };
        }

        /// <summary>
        /// For example, a service template "Orders", an action template "{id}" and GetOrder(int id,
        /// a query-bound filter) give Template "Orders/{id}" and CompleteTemplate
        /// "Orders/{id}?filter={filter}". The id placeholder is not appended again because the
        /// template already contains it.
        /// </summary>
        internal static Route CreateHttpRoute(RouteAttribute serviceRoute, RouteAttribute actionRoute, MethodInfo actionMethod)
        {
            var actionInfo = new ReflectedHttpActionInfo(actionMethod);
            var routeTemplate = new StringBuilder(serviceRoute.Template);
            routeTemplate.Append(EnsureStartingBackslash(actionRoute.Template));
            AppendParameterRouteValues(routeTemplate, actionInfo);

            var normalRouteTemplate = new StringBuilder(routeTemplate.ToString());
            // The query part goes into a copy, so Template stays path-only while CompleteTemplate
            // carries the query string.
            AppendParameterQueryStringValues(normalRouteTemplate, actionInfo);

            return new Route
            {
                HttpMethod = actionInfo.HttpMethod,
                Template = routeTemplate.ToString(),
                CompleteTemplate = normalRouteTemplate.ToString(),
                ActionInfo = actionInfo,
                IsDuplex = false,
                Order = actionRoute.Order
            };
        }

        private static void AppendParameterRouteValues(StringBuilder stringBuilder, ReflectedHttpActionInfo httpActionInfo)
        {
            // This is the template text with catch-all "/{*" placeholders normalized to "/{", so a
            // "/{*path}" segment already in the template stops a path parameter from being
            // appended again.
            var hasWildcards = RemoveRouteWildcards(stringBuilder.ToString());
            foreach (var parameter in httpActionInfo.GetParameters().Where(p => p.Binding == ParameterBinding.FromRoute))
            {
                var routeParameter = RouteBuilderHelpers.GetRouteTemplate(parameter);
                // This is a case-insensitive substring test against the template as it stood
                // before the loop.
                if (!hasWildcards.Contains(routeParameter, StringComparison.InvariantCultureIgnoreCase))
                {
                    stringBuilder.Append(EnsureStartingBackslash(routeParameter));
                }
            }
        }

        private static void AppendParameterQueryStringValues(StringBuilder stringBuilder, ReflectedHttpActionInfo httpActionInfo)
        {
            StringBuilder queryStringBuilder = new StringBuilder("?");
            var parameters = httpActionInfo.GetParameters().Where(p => p.Binding == ParameterBinding.FromQuery).ToArray();
            // Trim('/') turns "/{filter}" into "{filter}", so each pair reads "filter={filter}".
            queryStringBuilder.Append(string.Join("&", parameters.Select(p => string.Format("{0}={1}", p.ParameterName, RouteBuilderHelpers.GetRouteTemplate(p).Trim('/')))));
            // When there are no query parameters the builder holds only "?", so nothing is
            // appended.
            if (queryStringBuilder.Length > 1)
            {
                stringBuilder.Append(queryStringBuilder.ToString());
            }
        }

        private static string EnsureStartingBackslash(string str)
        {
            if (!string.IsNullOrEmpty(str))
            {
                // Extra leading slashes collapse to one, so "//items" becomes "/items"; null or
                // empty input gives an empty string.
                return '/' + str.TrimStart('/');
            }

            return string.Empty;
        }

        internal static string RemoveRouteWildcards(this string routeTemplate)
        {
            return routeTemplate.Replace(WildcardRoutePlaceholderStartingSegment, RoutePlaceholderStartingSegment);
        }

        internal static string StripRouteParameters(string routeTemplate)
        {
            return placeholderPattern.Value.Replace(routeTemplate, String.Empty);
        }
    }
}
