/*
 * Opens SignalR connections for a given service method, addressed as the configured server address
 * followed by the route mapped for that method. All connections share one HttpClient that uses the
 * cookie manager's container. Each connection runs over long polling wrapped in
 * ResilientTransport.
 */
namespace Telerik.BlackDragon.Client.ServerClient.Duplex
{
    using System;
    using System.ComponentModel.Composition;
    using System.Net.Http;
    using System.Reflection;
    using System.Threading.Tasks;

    using Microsoft.AspNet.SignalR.Client;
    using Microsoft.AspNet.SignalR.Client.Transports;
    using SignalRClient;
    using Telerik.BlackDragon.Common.ServiceModel.Http;
    using Telerik.BlackDragon.Common.ServiceModel.Http.Duplex;
    using Telerik.Ice.Client.Configuration;

    internal class DuplexConnectionFactory
    {
        private readonly HttpClient httpClient;

        [ImportingConstructor]
        public DuplexConnectionFactory(IHttpClientFactory httpClientFactory, ICookieManager cookieManager)
        {
            this.httpClient = httpClientFactory.CreateHttpClient(handler => handler.CookieContainer = cookieManager.Cookies);
            // A timeout of -1 milliseconds means no timeout, so long-poll requests that wait for
            // server messages are not cut off by the default timeout of HttpClient.
            this.httpClient.Timeout = TimeSpan.FromMilliseconds(-1);
        }

        [Export]
        public async Task<Connection> CreateConnection(MethodInfo methodInfo)
        {
            var route = DuplexRouteHelper.GetRouteMapping(methodInfo);

            var connection = new Connection(string.Format("{0}/{1}", ConfigurationService.Current.GeneralSection.ServerAddress, route));
            var innerTransport = new SignalRClient.SignalRHttpClient(this.httpClient);

            // Long polling sends its requests through the shared HttpClient, and
            // ResilientTransport wraps that transport.
            var longPollingTransport = new LongPollingTransport(innerTransport);
            var resilientTransport = new ResilientTransport(longPollingTransport);
            await connection.Start(resilientTransport);
            return connection;
        }
    }
}
