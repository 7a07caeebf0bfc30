/*
 * Supplies the credential store settings used when a proxy asks for authentication. These are a
 * store target keyed by the proxy host, plus a login dialog header and message built from
 * localized resource formats.
 */
using System;
using Telerik.BlackDragon.Client.ServerClient;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Shell.Services
{
    using System.Net;
    using Properties;
    using Services;

    internal class ProxyAuthenticatingHttpClientHandler : ProxyAuthenticatingHttpClientHandlerBase
    {
        public ProxyAuthenticatingHttpClientHandler(IWebProxy proxy, ICredentialStoreService credentialStoreService)
            : base(proxy, credentialStoreService)
        { }

        protected override CredentialStoreSettings GetCredentialStoreSettings(Uri server, string realm)
        {
            var target = GetProxyAuthenticationTarget(server);
            var message = GetProxyAuthenticationMessage(server, realm);
            var header = GetProxyAuthenticationHeader(server);
            return new CredentialStoreSettings(target)
            {
                LoginDialogMessage = message,
                LoginDialogHeader = header,
                AllowSavingPasswords = true
            };
        }

        private static string GetProxyAuthenticationTarget(Uri server)
        {
            // Only the host goes into the key, so a Host of proxy1 gives VSCredentials_proxy1
            // whatever the port is.
            return string.Format("VSCredentials_{0}", server.Host);
        }

        private static string GetProxyAuthenticationMessage(Uri server, string realm)
        {
            // With no realm, the format receives only host and port; otherwise the realm is passed
            // as the third argument.
            if (string.IsNullOrEmpty(realm))
            {
                return string.Format(Resources.ProxyRequiresAuthentication, server.Host, server.Port);
            }

            return string.Format(Resources.ProxyInRealmRequiresAuthentication, server.Host, server.Port, realm);
        }

        private static string GetProxyAuthenticationHeader(Uri server)
        {
            return string.Format(Resources.ProxyAuthenticationHeader, server.Host, server.Port);
        }
    }
}
