namespace Telerik.BlackDragon.Common
{
    /// <summary>
    /// Joins URL parts.
    /// </summary>
    public static class UrlHelper
    {
        /// <summary>
        /// Joins with exactly one '/' between the parts: ("http://host/app/", "/index.html") and
        /// ("http://host/app", "index.html") both give "http://host/app/index.html". An empty part
        /// gives the other one.
        /// </summary>
        public static string Combine(string baseUrl, string relativeUrl)
        {
            if (string.IsNullOrEmpty(baseUrl))
            {
                return relativeUrl ?? string.Empty;
            }

            if (string.IsNullOrEmpty(relativeUrl))
            {
                return baseUrl;
            }

            return baseUrl.TrimEnd('/') + "/" + relativeUrl.TrimStart('/');
        }
    }
}
