/*
 * Builds HttpClient instances in three steps: a subclass supplies the innermost HttpClientHandler,
 * the caller may adjust it, and then the delegating handlers are chained in front of it before
 * User-Agent defaults are added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Telerik.BlackDragon.Common.ServiceModel.Http {
    public abstract class HttpClientFactoryBase : IHttpClientFactory {
        protected abstract HttpClientHandler CreateHttpClientHandler();

        protected virtual IEnumerable<ProductInfoHeaderValue> UserAgentValues {
            get { return Enumerable.Empty<ProductInfoHeaderValue>(); }
        }

        public HttpClient CreateHttpClient(Action<HttpClientHandler> handlerSetup, params DelegatingHandler[] delegatingHandlers) {
            var handler = this.CreateHttpClientHandler();
            if(handlerSetup != null) {
                handlerSetup(handler);
            }

            var httpClient = new HttpClient(CreatePipeline(handler, delegatingHandlers));
            // Default headers are applied after the client is built; UserAgentValues is empty by
            // default, so no User-Agent is added unless a subclass overrides it.
            SetupDefaultHeaders(httpClient);

            return httpClient;
        }

        protected virtual void SetupDefaultHeaders(HttpClient client) {
            foreach(var headerValue in this.UserAgentValues) {
                client.DefaultRequestHeaders.UserAgent.Add(headerValue);
            }
        }

        private static HttpMessageHandler CreatePipeline(HttpMessageHandler innerHandler, IEnumerable<DelegatingHandler> handlers) {
            var pipeline = innerHandler;

            // Wrapping in reverse makes the first array entry outermost, so for [A, B] a request
            // passes A, then B, then the HttpClientHandler.
            var handlersReverse = handlers.Reverse();
            foreach(var handler in handlersReverse) {
                handler.InnerHandler = pipeline;
                pipeline = handler;
            }

            return pipeline;
        }
    }
}
