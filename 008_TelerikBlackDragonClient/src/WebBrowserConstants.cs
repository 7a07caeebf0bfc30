/*
 * URL prefixes for developer tools pages and for two map service origins.
 */
namespace Telerik.BlackDragon.Client
{
    public static class WebBrowserConstants
    {
        public const string DevToolsPrefix = "chrome-devtools://devtools";

        public static readonly string[] GoogleMapsPrefixes = new string[] { "https://maps.gstatic.com", "https://maps.googleapis.com" };
    }
}
