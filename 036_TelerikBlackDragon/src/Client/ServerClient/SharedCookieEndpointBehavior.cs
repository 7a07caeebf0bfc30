/*
 * A WCF endpoint behavior that adds a client message inspector. The inspector copies cookies from
 * the shared cookie manager into the HTTP Cookie header of each outgoing request, using the
 * cookies stored for the configured server address. The other IEndpointBehavior members are empty,
 * and replies are not inspected, so cookies set by responses are not stored here.
 */
using System;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using Telerik.Ice.Client.Configuration;

namespace Telerik.BlackDragon.Client.ServerClient
{
    public class SharedCookieEndpointBehavior : IEndpointBehavior
    {
        private readonly ICookieManager cookieManager;

        public SharedCookieEndpointBehavior(ICookieManager cookieManager)
        {
            this.cookieManager = cookieManager;
        }

        public void AddBindingParameters(ServiceEndpoint serviceEndpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint serviceEndpoint, ClientRuntime behavior)
        {
            behavior.MessageInspectors.Add(new SharedCookieMessageInspector(this.cookieManager));
        }

        public void ApplyDispatchBehavior(ServiceEndpoint serviceEndpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint serviceEndpoint)
        {
        }

        internal class SharedCookieMessageInspector : IClientMessageInspector
        {
            private readonly ICookieManager cookieManager;

            internal SharedCookieMessageInspector(ICookieManager cookieManager)
            {
                this.cookieManager = cookieManager;
            }

            public void AfterReceiveReply(ref Message reply, object correlationState)
            { }

            public object BeforeSendRequest(ref Message request, IClientChannel channel)
            {
                // A message may not carry the HTTP request property yet, so it is created here to
                // give the header below a place to go.
                if (!request.Properties.ContainsKey(HttpRequestMessageProperty.Name))
                {
                    request.Properties.Add(HttpRequestMessageProperty.Name, new HttpRequestMessageProperty());
                }

                var hmrp = (HttpRequestMessageProperty)request.Properties[HttpRequestMessageProperty.Name];

                // Cookies are picked for the configured server address, not the endpoint address.
                // That setting must be an absolute URI, or new Uri throws.
                hmrp.Headers.Add(HttpRequestHeader.Cookie, cookieManager.Cookies.GetCookieHeader(new Uri(ConfigurationService.Current.GeneralSection.ServerAddress)));
                // No correlation state is needed, since AfterReceiveReply does nothing.
                return null;
            }
        }
    }
}
