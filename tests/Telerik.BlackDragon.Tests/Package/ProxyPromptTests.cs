/*
 * Runs a minimal HTTP proxy on a loopback TcpListener. It answers 407 with a Basic challenge for
 * realm "corp" until a request carries a Proxy-Authorization: Basic header, and answers 200 "ok"
 * to that request. The handler under test is created by reflection over that proxy and a fake
 * credential store. The test checks that the GET returns "ok" and that the settings the store was
 * asked with name the proxy's host, port and realm.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Composition;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Tests.Fakes;
using Xunit;

namespace Telerik.BlackDragon.Tests.Package
{
    /// <summary>
    /// A proxy that asks for credentials gets them from the credential store with a prompt that names the proxy's
    /// host, port and realm; the request is then sent again with them.
    /// </summary>
    public class ProxyPromptTests
    {
        [Fact]
        public async Task AChallengingProxyIsAnsweredWithStoredCredentials()
        {
            // Port 0 makes the OS choose a free port, read back from LocalEndpoint.
            var proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            var port = ((IPEndPoint)proxy.LocalEndpoint).Port;
            var serving = Task.Run(async () =>
            {
                // Each connection carries one request and is then closed; the loop serves
                // connections until the listener is stopped.
                while (true)
                {
                    using (var client = await proxy.AcceptTcpClientAsync())
                    using (var stream = client.GetStream())
                    {
                        var reader = new StreamReader(stream, Encoding.ASCII);
                        bool authorized = false;
                        // Reads header lines up to the blank line that ends them, or end of
                        // stream, where ReadLine returns null.
                        for (string line; !string.IsNullOrEmpty(line = reader.ReadLine());)
                        {
                            authorized |= line.StartsWith("Proxy-Authorization: Basic", StringComparison.OrdinalIgnoreCase);
                        }

                        // Connection: close with a Content-Length lets the client read the whole
                        // answer and open a new connection for the retry.
                        var answer = authorized
                            ? "HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\n\r\nok"
                            : "HTTP/1.1 407 Proxy Authentication Required\r\nProxy-Authenticate: Basic realm=\"corp\"\r\nContent-Length: 0\r\nConnection: close\r\n\r\n";
                        var bytes = Encoding.ASCII.GetBytes(answer);
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
            });

            CredentialStoreSettings asked = null;
            // The token's Credentials getter returns user/secret; every other member returns null.
            var token = Answers<ICredentialToken>.With(call => call.MethodName == "get_Credentials" ? new NetworkCredential("user", "secret") : null);
            var store = Answers<ICredentialStoreService>.With(call =>
            {
                // Keeps the settings of the latest request to the store.
                asked = (CredentialStoreSettings)call.GetArg(0);
                return Task.FromResult(token);
            });
            // The constructor takes the proxy and the credential store, in that order.
            var handler = (HttpMessageHandler)Activator.CreateInstance(
                typeof(FilteringDirectoryCatalog).Assembly.GetType("Telerik.BlackDragon.Client.Shell.Services.ProxyAuthenticatingHttpClientHandler", true),
                new WebProxy("http://127.0.0.1:" + port), store);

            using (var client = new HttpClient(handler))
            {
                Assert.Equal("ok", await client.GetStringAsync("http://example.invalid/"));
            }

            Assert.Equal("Proxy 127.0.0.1:" + port + " in realm \"corp\" requires authentication.", asked.LoginDialogMessage);
            // Stopping the listener makes the pending accept fail, which ends the serving loop.
            proxy.Stop();
        }
    }
}
