/*
 * Builds an HttpClient, letting the caller configure its inner HttpClientHandler and supply
 * delegating handlers for the pipeline.
 */
using System;
using System.Net.Http;

namespace Telerik.BlackDragon.Common.ServiceModel.Http
{
    public interface IHttpClientFactory
    {
        HttpClient CreateHttpClient(Action<HttpClientHandler> handlerSetup, params DelegatingHandler[] delegatingHandlers);
    }
}
