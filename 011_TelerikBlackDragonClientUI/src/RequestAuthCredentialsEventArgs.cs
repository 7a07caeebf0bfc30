/*
 * Event data for an authentication challenge. Host, proxy flag and realm are fixed at
 * construction, while handlers fill in Username, Password and IsSuccessful to answer.
 */
namespace Telerik.BlackDragon.Client.UI
{
    using System;

    public class RequestAuthCredentialsEventArgs : EventArgs
    {
        public string Password { get; set; }

        public string Username { get; set; }

        public bool IsSuccessful { get; set; }

        public string Host { get; private set; }

        public bool IsProxy { get; private set; }

        public string Realm { get; private set; }

        public RequestAuthCredentialsEventArgs(string host, bool isProxy, string realm)
        {
            this.Host = host;
            this.IsProxy = isProxy;
            this.Realm = realm;
        }
    }
}
