/*
 * Holds the relative path segment of the web API address.
 */
namespace Telerik.BlackDragon.Client.ServerClient
{
    public static class Constants
    {
        public const string WebApiAddress = "api";
    }
}
