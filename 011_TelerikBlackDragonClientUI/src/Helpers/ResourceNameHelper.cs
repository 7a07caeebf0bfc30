using System;

namespace Telerik.BlackDragon.Client.UI.Helpers
{
    /// <summary>
    /// Provides common Uri and name manipulation methods for resources.
    /// </summary>
    public static class ResourceNameHelper
    {
        /// <summary>
        /// Removes the query and anchor of the <paramref name="url"/>, if any.
        /// </summary>
        public static string TrimQuery(string url)
        {
            // url must not be null; LastIndexOf would throw.
            var result = url;

            // The anchor is cut first so a '?' inside the fragment is not taken for a query.
            // Example: "a/b?x=1#c" gives "a/b".
            var anchorIndex = result.LastIndexOf('#');
            if (anchorIndex >= 0)
            {
                result = result.Substring(0, anchorIndex);
            }

            // We can have a query when opening a deep link.
            var queryIndex = result.LastIndexOf('?');
            if (queryIndex >= 0)
            {
                result = result.Substring(0, queryIndex);
            }

            return result;
        }
    }
}
