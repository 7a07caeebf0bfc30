/*
 * Helpers that read a Route's templates: one strips wildcard markers through RemoveRouteWildcards,
 * and the other lists placeholder names.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Telerik.BlackDragon.Common.ServiceModel.Http.Routing;
using System;

namespace Telerik.BlackDragon.Common.ServiceModel.Http {
    public static class RouteExtensions {
        /// <summary>
        /// The regex is built and compiled once, on first use; the non-greedy match ends each
        /// placeholder at its first closing brace.
        /// </summary>
        static readonly Lazy<Regex> placeholderPattern = new Lazy<Regex>(() => new Regex("{(?<paramName>.*?)}", RegexOptions.Compiled));

        public static string GetTemplateWithoutCatchAll(this Route route) {
			return route.Template.RemoveRouteWildcards();
        }

        /// <summary>
        /// Names come from CompleteTemplate, not Template; a template "a/{x}/b/{y}" yields x then
        /// y, in order, with duplicates kept.
        /// </summary>
        public static IEnumerable<string> GetParameters(this Route route) {
            return placeholderPattern.Value
                .Matches(route.CompleteTemplate)
                .Cast<Match>()
                .Select(m => m.Groups["paramName"].Value);
        }
    }
}
