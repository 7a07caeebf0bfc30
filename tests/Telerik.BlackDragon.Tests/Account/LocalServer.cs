using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.ServerClient;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.ServiceLocation;
using Telerik.BlackDragon.Common.ServiceModel.Http;
using Telerik.BlackDragon.Tests.Client;
using Telerik.Ice.Client.Configuration;
using Xunit;

namespace Telerik.BlackDragon.Tests.Account
{
    /// <summary>
    /// A server on 127.0.0.1 that answers each request with the status and JSON body the test gives, and a
    /// container that composes the given parts with the server client pointed at it, as the host composes them.
    /// </summary>
    internal sealed class LocalServer : IDisposable
    {
        /// <summary>
        /// Runs posted work at once, so the lists the parts fill are filled when their tasks end.
        /// </summary>
        private class InlineContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback callback, object state) => callback(state);
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly string configurationPath = Path.GetTempFileName();
        private readonly Func<HttpListenerRequest, Tuple<int, string>> answer;

        public LocalServer(Func<HttpListenerRequest, Tuple<int, string>> answer, params Type[] parts)
        {
            this.answer = answer;
            var port = ServerClientTests.FreePort();

            this.Address = "http://127.0.0.1:" + port;
            this.listener.Prefixes.Add(this.Address + "/");
            this.listener.Start();
            Task.Run(() => this.Serve());

            File.WriteAllText(this.configurationPath,
                "<configuration><configSections><sectionGroup name=\"Ice\"><section name=\"general\" type=\"" +
                typeof(GeneralSection).AssemblyQualifiedName + "\"/></sectionGroup></configSections>" +
                "<Ice><general serverAddress=\"" + this.Address + "\"/></Ice></configuration>");

            this.Container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(typeof(IHttpServiceContext).Assembly), new TypeCatalog(parts)));
            this.Container.ComposeExportedValue<IHttpClientFactory>(new ServerClientTests.ClientFactory());
            this.Container.ComposeExportedValue<IConfigurationService>(new ServerClientTests.FileConfigurationService(this.configurationPath));
            this.Container.ComposeExportedValue<IApplicationService>(new ServerClientTests.ApplicationService());
            this.Container.ComposeExportedValue<ICompositionService>(this.Container);
            this.Container.ComposeExportedValue<ILogger>(new EmptyLogger());
            this.Container.ComposeExportedValue<SynchronizationContext>(new InlineContext());
            this.Container.ComposeExportedValue(TaskScheduler.Default);
            ServiceLocator.Current = new CompositionServiceLocator(this.Container);
        }

        public string Address { get; }

        public CompositionContainer Container { get; }

        public ConcurrentQueue<string> Received { get; } = new ConcurrentQueue<string>();

        public static async Task Within(Task task)
        {
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(20))));
            await task;
        }

        public void Dispose()
        {
            this.listener.Close();
            this.Container.Dispose();
            File.Delete(this.configurationPath);
        }

        private async Task Serve()
        {
            while (this.listener.IsListening)
            {
                HttpListenerContext call;
                try
                {
                    call = await this.listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                this.Received.Enqueue(call.Request.HttpMethod + " " + call.Request.Url.PathAndQuery);
                var response = this.answer(call.Request);
                call.Response.StatusCode = response.Item1;
                if (response.Item2 != null)
                {
                    // The client reads typed answers in its own JSON media type.
                    var bytes = Encoding.UTF8.GetBytes(response.Item2);
                    call.Response.ContentType = "application/vnd.welmelin+json";
                    call.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }

                call.Response.Close();
            }
        }
    }
}
