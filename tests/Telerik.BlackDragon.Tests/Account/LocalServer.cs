/*
 * Stands in for the backend and the host in tests. An HttpListener on a free loopback port passes
 * each call to a respond delegate on a background loop, after recording the call in Received. A
 * temporary config file points the client's Ice/general serverAddress at that listener. A MEF
 * container built from the client services assembly plus the given parts gets fake host services,
 * an inline synchronization context and a handler that limits the client to two connections. The
 * constructor installs the container as the process-wide ServiceLocator; Dispose closes the
 * listener, which ends the loop, then disposes the container and deletes the file.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.ServerClient;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.ServiceLocation;
using Telerik.BlackDragon.Common.ServiceModel.Http;
using Telerik.Ice.Client.Configuration;
using Xunit;

namespace Telerik.BlackDragon.Tests.Account
{
    /// <summary>
    /// A server on 127.0.0.1 that answers each request with the status and JSON body the test gives (or as the test
    /// answers the call itself), and a container that composes the given parts with the server client pointed at it,
    /// as the host composes them.
    /// </summary>
    internal sealed class LocalServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// GetTempFileName creates the file here; Dispose deletes it.
        /// </summary>
        private readonly string configurationPath = Path.GetTempFileName();
        /// <summary>
        /// Called once per request by Serve, which closes the response after the returned task
        /// ends.
        /// </summary>
        private readonly Func<HttpListenerContext, Task> respond;

        /// <summary>
        /// Turns a status-and-body answer into a respond delegate through Reply.
        /// </summary>
        public LocalServer(Func<HttpListenerRequest, Tuple<int, string>> answer, params Type[] parts)
            : this(call => Reply(call.Response, answer(call.Request)), parts)
        {
        }

        /// <summary>The test writes each response itself; the server closes it.</summary>
        public LocalServer(Func<HttpListenerContext, Task> respond, params Type[] parts)
        {
            this.respond = respond;
            // HttpListener needs its prefix to end in a slash, hence the one added below.
            this.Address = "http://127.0.0.1:" + FreePort();
            this.listener.Prefixes.Add(this.Address + "/");
            this.listener.Start();
            // The accept loop runs on the thread pool and is not awaited; it stops when Dispose
            // closes the listener.
            Task.Run(() => this.Serve());

            // Declares the Ice/general section with the client's GeneralSection type, so the
            // configuration system can read serverAddress from it.
            File.WriteAllText(this.configurationPath,
                "<configuration><configSections><sectionGroup name=\"Ice\"><section name=\"general\" type=\"" +
                typeof(GeneralSection).AssemblyQualifiedName + "\"/></sectionGroup></configSections>" +
                "<Ice><general serverAddress=\"" + this.Address + "\"/></Ice></configuration>");

            // Parts from the client assembly that holds IHttpServiceContext plus the test's own
            // parts; the values exported below fill their imports of host services.
            this.Container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(typeof(IHttpServiceContext).Assembly), new TypeCatalog(parts)));
            this.Container.ComposeExportedValue<IHttpClientFactory>(new ClientFactory());
            this.Container.ComposeExportedValue<IConfigurationService>(new FileConfigurationService(this.configurationPath));
            this.Container.ComposeExportedValue<IApplicationService>(new ApplicationService());
            // The container exports itself as the composition service.
            this.Container.ComposeExportedValue<ICompositionService>(this.Container);
            this.Container.ComposeExportedValue<ILogger>(new EmptyLogger());
            // Posted continuations run at once on the posting thread; see InlineContext.
            this.Container.ComposeExportedValue<SynchronizationContext>(new InlineContext());
            this.Container.ComposeExportedValue(TaskScheduler.Default);
            // ServiceLocator.Current is static. IdentityStoreTests, which builds this server, sits
            // in xUnit's ServiceLocator collection, and tests in one collection don't run in
            // parallel.
            ServiceLocator.Current = new CompositionServiceLocator(this.Container);
        }

        public string Address { get; }

        public CompositionContainer Container { get; }

        /// <summary>
        /// One entry per request in the form "METHOD /path?query", added before the response is
        /// written, so it is present by the time the client sees the answer.
        /// </summary>
        public ConcurrentQueue<string> Received { get; } = new ConcurrentQueue<string>();

        /// <summary>
        /// A port of 127.0.0.1 that nothing listens on.
        /// </summary>
        public static int FreePort()
        {
            // Port 0 lets the system pick an unused port, which is read back from the bound
            // endpoint; the probe is then stopped so the HttpListener can take the port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public static async Task Within(Task task)
        {
            // WhenAny returns whichever task ends first, so Assert.Same fails if the 20-second
            // delay wins. Awaiting the task again rethrows its exception, if any.
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(20))));
            await task;
        }

        public void Dispose()
        {
            // Closing makes the pending GetContextAsync throw, which ends Serve.
            this.listener.Close();
            this.Container.Dispose();
            File.Delete(this.configurationPath);
        }

        private static Task Reply(HttpListenerResponse response, Tuple<int, string> answer)
        {
            response.StatusCode = answer.Item1;
            // A null body leaves the response with no content and no content type.
            if (answer.Item2 != null)
            {
                // The client reads typed answers in its own JSON media type.
                var bytes = Encoding.UTF8.GetBytes(answer.Item2);
                response.ContentType = "application/vnd.welmelin+json";
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }

            // Writing is synchronous, so a completed task is returned.
            return Task.FromResult(0);
        }

        private async Task Serve()
        {
            while (this.listener.IsListening)
            {
                HttpListenerContext call;
                try
                {
                    // Throws once the listener is closed; the loop then returns without
                    // rethrowing.
                    call = await this.listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                // Recorded before respond runs.
                this.Received.Enqueue(call.Request.HttpMethod + " " + call.Request.Url.PathAndQuery);
                await this.respond(call);
                // Close sends the response, whatever respond wrote.
                call.Response.Close();
            }
        }

        internal class ClientFactory : HttpClientFactoryBase
        {
            protected override HttpClientHandler CreateHttpClientHandler()
            {
                // Every client from this factory uses the two-connection handler.
                return new TwoConnectionsHandler();
            }
        }

        /// <summary>
        /// The framework's two connections per server as they are held on Windows: a response keeps its connection
        /// until its body is disposed, and a third request waits for a connection.
        /// </summary>
        private class TwoConnectionsHandler : HttpClientHandler
        {
            private readonly SemaphoreSlim connections = new SemaphoreSlim(2);

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // A third concurrent request waits here until a slot is released.
                await this.connections.WaitAsync(cancellationToken);
                var response = await base.SendAsync(request, cancellationToken);
                // The whole body is buffered and wrapped so that disposing it gives the slot back.
                var content = new StreamContent(new ConnectionStream(await response.Content.ReadAsByteArrayAsync(), this.connections));
                foreach (var header in response.Content.Headers)
                {
                    // Content headers such as the media type are copied onto the new content as
                    // they came, without re-parsing.
                    content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }

                response.Content = content;
                return response;
            }
        }

        private class ConnectionStream : MemoryStream
        {
            private SemaphoreSlim connections;

            public ConnectionStream(byte[] body, SemaphoreSlim connections)
                : base(body)
            {
                this.connections = connections;
            }

            protected override void Dispose(bool disposing)
            {
                // Exchange clears the field first, so a second Dispose finds null and releases
                // nothing; each response frees its slot only once.
                Interlocked.Exchange(ref this.connections, null)?.Release();
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Reads the client configuration from a file whose Ice/general section points the server address at the
        /// listener.
        /// </summary>
        internal class FileConfigurationService : ConfigurationServiceBase
        {
            private readonly string path;

            public FileConfigurationService(string path)
            {
                this.path = path;
            }

            protected override System.Configuration.Configuration GetClientConfiguration()
            {
                // Maps the client's exe configuration onto the temporary file, with no user-level
                // overlay.
                var map = new ExeConfigurationFileMap { ExeConfigFilename = this.path };
                return ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            }
        }

        /// <summary>
        /// A host application with nothing to do: loading completes at once, Start and Exit do
        /// nothing, and nothing here raises its events.
        /// </summary>
        internal class ApplicationService : IApplicationService
        {
            public event EventHandler Startup;
            public event EventHandler<ApplicationExitingEventArgs> Exiting;
            public event EventHandler<ApplicationExitedEventArgs> Exited;

            public Task EnsureLoaded()
            {
                return Task.FromResult(0);
            }

            public void Start()
            {
            }

            public void Exit()
            {
            }
        }

        /// <summary>
        /// Runs posted work at once, so the lists the parts fill are filled when their tasks end.
        /// </summary>
        private class InlineContext : SynchronizationContext
        {
            /// <summary>
            /// Runs the callback synchronously on the caller instead of queueing it.
            /// </summary>
            public override void Post(SendOrPostCallback callback, object state) => callback(state);
        }
    }
}
