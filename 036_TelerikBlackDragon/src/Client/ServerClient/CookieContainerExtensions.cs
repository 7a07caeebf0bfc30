/*
 * Marks as expired every cookie that the container returns for the given URI.
 */
namespace Telerik.BlackDragon.Client.ServerClient
{
    using System;
    using System.Net;

    public static class CookieContainerExtensions
    {
        public static void Clear(this CookieContainer container, Uri uri)
        {
            var cookiesPath = container.GetCookies(uri);
            foreach (Cookie cookie in cookiesPath)
            {
                // Setting Expired on the cookie objects returned by GetCookies is the only change
                // made to the container.
                cookie.Expired = true;
            }
        }
    }
}
