/*
 * Tests that HttpClientFactoryBase builds clients whose requests pass through the supplied
 * delegating handlers in argument order, each carrying the user agent the subclass provides. The
 * Factory subclass records every inner handler it creates, so the test can check that the
 * configure callback was applied. RecordingHandler logs each call and can answer with a 204
 * itself.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.ServiceModel.Http;
using Xunit;

namespace Telerik.BlackDragon.Tests.ServiceModel
{
    public class HttpClientFactoryTests
    {
        private class Factory : HttpClientFactoryBase
        {
            public readonly List<HttpClientHandler> Handlers = new List<HttpClientHandler>();

            /// <summary>
            /// Each value is added to requests as User-Agent, so this single value is seen as
            /// Client/1.0.
            /// </summary>
            protected override IEnumerable<ProductInfoHeaderValue> UserAgentValues
            {
                get { return new[] { new ProductInfoHeaderValue("Client", "1.0") }; }
            }

            protected override HttpClientHandler CreateHttpClientHandler()
            {
                var handler = new HttpClientHandler();
                this.Handlers.Add(handler);
                return handler;
            }
        }

        /// <summary>
        /// Records its name and answers itself when it is the last one asked to.
        /// </summary>
        private class RecordingHandler : DelegatingHandler
        {
            private readonly string name;
            private readonly List<string> calls;
            private readonly bool answer;

            public RecordingHandler(string name, List<string> calls, bool answer = false)
            {
                this.name = name;
                this.calls = calls;
                this.answer = answer;
            }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                this.calls.Add(this.name + ":" + request.Headers.UserAgent);
                // An answering handler returns without calling the next handler, so the request
                // goes no further.
                return this.answer ? Task.FromResult(new HttpResponseMessage(HttpStatusCode.NoContent)) : base.SendAsync(request, cancellationToken);
            }
        }

        [Fact]
        public void ClientsSendThroughTheHandlersInTheOrderGivenWithTheUserAgent()
        {
            var factory = new Factory();
            var calls = new List<string>();

            var client = factory.CreateHttpClient(handler => handler.UseCookies = false, new RecordingHandler("A", calls), new RecordingHandler("B", calls, answer: true));
            // Nothing needs to listen at this address: B answers before the request reaches the
            // inner handler.
            var response = client.GetAsync("http://127.0.0.1/").Result;

            Assert.Equal(HttpStatusCode.NoContent, response.StatusCode);
            Assert.Equal(new[] { "A:Client/1.0", "B:Client/1.0" }, calls);
            // Exactly one inner handler was created for the client, and the callback's setting is
            // on it.
            Assert.False(Assert.Single(factory.Handlers).UseCookies);
        }
    }
}
