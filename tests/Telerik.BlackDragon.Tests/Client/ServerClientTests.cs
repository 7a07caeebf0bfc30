/*
 * The tests point the HTTP service client at a local HTTP listener whose handler records each
 * request as "METHOD path?query body" in received and then answers it. A POST to /api/batch is
 * unpacked part by part, each part is answered as a single request would be, and the answers
 * return together as one multipart/mixed reply. Single requests get JSON for a GET of a non-zero
 * item id, a serialized exception for id 13, 204 for PUT and 404 for anything else. xUnit makes a
 * new instance for each test, so each test gets its own server and context and frees them in
 * Dispose.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.ServerClient;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.ServiceModel.Http;
using Telerik.BlackDragon.Common.ServiceModel.Http.Formatting;
using Telerik.BlackDragon.Common.ServiceModel.Http.Routing;
using Telerik.BlackDragon.Tests.Account;
using Xunit;

namespace Telerik.BlackDragon.Tests.Client
{
    public class ServerClientTests : IDisposable
    {
        /// <summary>
        /// The type that the JSON answer {"Name":...} is read into; the typed-answers test also
        /// names it in $type.
        /// </summary>
        public class Item
        {
            public string Name { get; set; }
        }

        /// <summary>
        /// The tests expect calls under this route at /api/items: GetItem's id becomes a path
        /// segment and filter becomes the query, for example "GET /api/items/7?filter=new".
        /// </summary>
        [Route("items")]
        public interface IItemServiceContract
        {
            Task<Item> GetItem(int id, [FromQuery] string filter);

            /// <summary>
            /// The tests expect "{id}" to be filled from the id argument, the verb to be PUT, and
            /// name to be sent as the JSON string body "\"renamed\"".
            /// </summary>
            [Route("{id}/name"), HttpMethod("put")]
            Task Rename(string id, [FromBody] string name);
        }

        /// <summary>
        /// Holds requests in arrival order; the first test compares the whole sequence exactly.
        /// </summary>
        private readonly ConcurrentQueue<string> received = new ConcurrentQueue<string>();
        private readonly LocalServer server;
        private readonly IHttpServiceContext context;

        public ServerClientTests()
        {
            // LocalServer is given Respond as the handler for every call it receives.
            this.server = new LocalServer(this.Respond);
            // The context comes from the server's own container, and the tests expect its
            // executors to reach this server.
            this.context = this.server.Container.GetExportedValue<IHttpServiceContext>();
        }

        public void Dispose()
        {
            this.server.Dispose();
        }

        private async Task Respond(HttpListenerContext call)
        {
            // Rebuilds the listener call as an HttpRequestMessage, so Answer and AnswerBatch can
            // use the System.Net.Http reading helpers.
            var request = new HttpRequestMessage(new System.Net.Http.HttpMethod(call.Request.HttpMethod), call.Request.Url);
            var body = new MemoryStream();
            // The whole body is buffered first, so the content can later be read as a string or as
            // multipart.
            call.Request.InputStream.CopyTo(body);
            request.Content = new ByteArrayContent(body.ToArray());
            if (call.Request.ContentType != null)
            {
                // Added without validation so that the header, including any multipart boundary
                // parameter, is passed on exactly as it was sent.
                request.Content.Headers.TryAddWithoutValidation("Content-Type", call.Request.ContentType);
            }

            // The X-Sequential-Batch header is passed on as raw text and recorded, which is how
            // the batch test sees "True".
            var response = request.RequestUri.AbsolutePath == "/api/batch"
                ? await this.AnswerBatch(request, call.Request.Headers["X-Sequential-Batch"])
                : await this.Answer(request);

            call.Response.StatusCode = (int)response.StatusCode;
            // The 204 and 404 answers from Answer carry no content, so only their status is
            // written.
            if (response.Content != null)
            {
                call.Response.ContentType = response.Content.Headers.ContentType.ToString();
                var bytes = await response.Content.ReadAsByteArrayAsync();
                call.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// Records the request line first; the body text is empty for a GET, which leaves the
        /// trailing space in "GET /api/items/7?filter=new ".
        /// </summary>
        private async Task<HttpResponseMessage> Answer(HttpRequestMessage request)
        {
            var text = request.Content == null ? string.Empty : await request.Content.ReadAsStringAsync();
            this.received.Enqueue(request.Method + " " + request.RequestUri.PathAndQuery + " " + text);

            // For "/api/items/7" this gives ["api","items","7"]; "/api/items/7/name" has four
            // segments and so never takes the GET branch.
            var segments = request.RequestUri.AbsolutePath.Trim('/').Split('/');
            if (request.RequestUri.AbsolutePath == "/api/items/13")
            {
                var error = new MemoryStream();
                // Answers id 13 with a 500 that carries a binary-serialized SolutionException
                // under the exception media type; the client is expected to rethrow that exception
                // with its error dictionary intact.
                new BinaryFormatter().Serialize(error, new SolutionException("shop", "The solution has errors.", new Dictionary<string, string> { { "app", "index.html is missing" } }));
                var content = new ByteArrayContent(error.ToArray());
                content.Headers.ContentType = KnownMediaTypes.WelmelinException;
                return new HttpResponseMessage(HttpStatusCode.InternalServerError) { Content = content };
            }

            // Id "0" is left out so that GetItem(0) gets a 404, the failing status the error tests
            // rely on.
            if (request.Method == System.Net.Http.HttpMethod.Get && segments.Length == 3 && segments[2] != "0")
            {
                // The raw query goes into the name, so id 7 with filter "new" gives "item 7
                // ?filter=new", and a null filter gives "item 3 ?filter=".
                var name = "item " + segments[2] + " " + request.RequestUri.Query;
                return new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new StringContent("{\"Name\":\"" + name + "\"}", Encoding.UTF8, "application/json")
                };
            }

            // PUT gets 204; every other unmatched request, including a GET of id 0, gets 404.
            return new HttpResponseMessage(request.Method == System.Net.Http.HttpMethod.Put ? HttpStatusCode.NoContent : HttpStatusCode.NotFound);
        }

        /// <summary>
        /// Records one BATCH line and reads each part as an embedded HTTP request. Each inner
        /// request goes through Answer, which records it as well. Each answer is wrapped as a
        /// message part of a multipart/mixed reply.
        /// </summary>
        private async Task<HttpResponseMessage> AnswerBatch(HttpRequestMessage batch, string sequential)
        {
            this.received.Enqueue("BATCH sequential=" + sequential);
            var parts = await batch.Content.ReadAsMultipartAsync();
            var answer = new MultipartContent("mixed");
            foreach (var part in parts.Contents)
            {
                var inner = await part.ReadAsHttpRequestMessageAsync();
                var response = await this.Answer(inner);
                // Copies the part's Content-ID onto its answer so that each answer can be matched
                // to its caller; Single throws unless exactly one is present.
                response.Headers.Add("Content-ID", inner.Headers.GetValues("Content-ID").Single());
                answer.Add(new HttpMessageContent(response));
            }

            return new HttpResponseMessage(HttpStatusCode.OK) { Content = answer };
        }

        [Fact]
        public async Task OperationsGoToTheConfiguredServerAsRoutedRequests()
        {
            var executor = this.context.GetExecutor<IItemServiceContract>();

            var item = await executor.ExecuteAsync<IItemServiceContract, Item>(service => service.GetItem(7, "new"));
            await executor.ExecuteAsync(service => service.Rename("7", "renamed"));

            Assert.Equal("item 7 ?filter=new", item.Name);
            Assert.Equal(new[] { "GET /api/items/7?filter=new ", "PUT /api/items/7/name \"renamed\"" }, this.received.ToArray());
        }

        [Fact]
        public async Task FailedStatusesFaultTheOperationAndReachTheErrorEvent()
        {
            HttpRequestErrorEventArgs error = null;
            this.context.RequestError += (sender, args) => error = args;

            var executor = this.context.GetExecutor<IItemServiceContract>();

            // The 404 must fault the call with HttpRequestExtendedException, and RequestError must
            // have fired by the time that fault is seen.
            await Assert.ThrowsAsync<HttpRequestExtendedException>(() => executor.ExecuteAsync<IItemServiceContract, Item>(service => service.GetItem(0, null)));
            Assert.NotNull(error);
        }

        [Fact]
        public async Task AServerErrorComesBackAsTheExceptionTheServerThrew()
        {
            var executor = this.context.GetExecutor<IItemServiceContract>();

            var error = await Assert.ThrowsAsync<SolutionException>(() => executor.ExecuteAsync<IItemServiceContract, Item>(service => service.GetItem(13, null)));

            Assert.Equal("index.html is missing", error.GetError("app"));
        }

        [Fact]
        public async Task ErrorAnswersGiveBackTheirConnections()
        {
            var executor = this.context.GetExecutor<IItemServiceContract>();

            // Two failing answers come first. The successful call after them is awaited through
            // LocalServer.Within, and it must complete, so the failed answers cannot have kept
            // their connections.
            await Assert.ThrowsAsync<HttpRequestExtendedException>(() => executor.ExecuteAsync<IItemServiceContract, Item>(service => service.GetItem(0, null)));
            await Assert.ThrowsAsync<HttpRequestExtendedException>(() => executor.ExecuteAsync<IItemServiceContract, Item>(service => service.GetItem(0, null)));
            var item = executor.ExecuteAsync<IItemServiceContract, Item>(service => service.GetItem(5, null));

            await Account.LocalServer.Within(item);
        }

        [Fact]
        public async Task BatchedOperationsTravelInOneRequestAndAnswerEachCaller()
        {
            // A batch context holds calls back until SendBatchAsync, so first and second are
            // awaited only after the batch has been sent.
            var batch = this.context.CreateBatchContext();
            var executor = batch.GetExecutor<IItemServiceContract>();

            var first = executor.ExecuteAsync<IItemServiceContract, Item>(service => service.GetItem(1, "a"));
            var second = executor.ExecuteAsync<IItemServiceContract, Item>(service => service.GetItem(2, "b"));
            // true arrives as X-Sequential-Batch "True", and it is recorded before the inner
            // requests.
            await batch.SendBatchAsync(true);

            Assert.Equal("item 1 ?filter=a", (await first).Name);
            Assert.Equal("item 2 ?filter=b", (await second).Name);
            Assert.Equal("BATCH sequential=True", this.received.First());
        }

        [Fact]
        public async Task AutoBatchSendsRequestsMadeCloseTogetherAsOneBatch()
        {
            // Calls made close together through the "files" auto-batch context are expected to
            // leave as a single BATCH request, which the test counts.
            var executor = this.context.GetAutoBatchContext("files").GetExecutor<IItemServiceContract>();

            var first = executor.ExecuteAsync<IItemServiceContract, Item>(service => service.GetItem(3, null));
            var second = executor.ExecuteAsync(service => service.Rename("3", "x"));

            Assert.Equal("item 3 ?filter=", (await first).Name);
            await second;
            Assert.Equal(1, this.received.Count(line => line.StartsWith("BATCH")));
        }

        [Fact]
        public async Task TypedAnswersBindTheProductsTypesAndRefuseOthers()
        {
            // Reads the JSON with the client's own formatters, which honour $type only for the
            // types they allow.
            Func<string, Task<object>> read = json => new StringContent(json, Encoding.UTF8, "application/vnd.welmelin+json")
                .ReadAsAsync<object>(HttpRequestMessageCreator.MediaTypeFormatters);
            var item = typeof(Item).FullName + ", " + typeof(Item).Assembly.GetName().Name;

            // The $type names Dictionary<string, Item> in framework form, with each type argument
            // assembly-qualified inside brackets.
            var items = (Dictionary<string, Item>)await read("{\"$type\":\"System.Collections.Generic.Dictionary`2[[System.String, mscorlib],[" + item + "]], mscorlib\","
                + "\"a\":{\"$type\":\"" + item + "\",\"Name\":\"one\"}}");

            Assert.Equal("one", items["a"].Name);
            // StringBuilder is not an allowed type, so reading it must fail with
            // JsonSerializationException.
            await Assert.ThrowsAsync<Newtonsoft.Json.JsonSerializationException>(() => read("{\"$type\":\"System.Text.StringBuilder, mscorlib\"}"));
        }
    }
}
