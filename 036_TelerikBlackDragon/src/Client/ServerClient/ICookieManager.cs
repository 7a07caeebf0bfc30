/*
 * Gives access to a shared cookie container and a Save operation for it.
 */
using System.Net;

namespace Telerik.BlackDragon.Client.ServerClient
{
    public interface ICookieManager
    {
        CookieContainer Cookies { get; }

        void Save();
    }
}
