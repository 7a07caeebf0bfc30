/*
 * Base for HTTP client factories that, on construction, takes the system web proxy and gives it
 * the default network credentials. Subclasses read it through Proxy. CredentialStoreService is
 * filled by MEF import.
 */
namespace Telerik.BlackDragon.Client.ServerClient
{
    using System.ComponentModel.Composition;
    using System.Net;
    using Common.ServiceModel.Http;
    using Services;

    public abstract class ProxyAuthenticatingHttpClientFactoryBase : HttpClientFactoryBase
    {
        private readonly IWebProxy proxy;

        protected IWebProxy Proxy
        {
            get
            {
                return this.proxy;
            }
        }

        [Import]
        public ICredentialStoreService CredentialStoreService { get; set; } 

        protected ProxyAuthenticatingHttpClientFactoryBase()
        {
            this.proxy = WebRequest.GetSystemWebProxy();
            // Assigning credentials lets requests authenticate to the proxy as the current user.
            this.proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
        }
    }
}
