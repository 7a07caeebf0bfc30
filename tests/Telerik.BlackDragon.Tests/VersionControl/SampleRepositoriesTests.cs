/*
 * Runs the GitHub service against a local HTTP listener on a free port that answers one request
 * with a fixed two-item search result and records the path and query it received. The loaded
 * repositories are then checked against both the query sent and the order expected back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Modules.VersionControl;
using Telerik.BlackDragon.Common.ServiceModel.Http;
using Telerik.BlackDragon.Tests.Account;
using Telerik.BlackDragon.Tests.Fakes;
using Xunit;

namespace Telerik.BlackDragon.Tests.VersionControl
{
    /// <summary>
    /// The samples dialog lists an organization's public repositories whose names match, found through the GitHub
    /// search API (here a server on 127.0.0.1 that the test starts).
    /// </summary>
    public class SampleRepositoriesTests
    {
        [Fact]
        public async Task AnOrganizationsMatchingRepositoriesAreSearchedByNameAndListedInOrder()
        {
            // Taken first, then used both for the listener prefix and for the client's base
            // address.
            var port = LocalServer.FreePort();
            var queries = new List<string>();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
                listener.Start();
                // Answers exactly one request, recording its path, q and per_page as one
                // space-separated line.
                var serving = Task.Run(async () =>
                {
                    var context = await listener.GetContextAsync();
                    queries.Add(context.Request.Url.AbsolutePath + " " + context.Request.QueryString["q"] + " " + context.Request.QueryString["per_page"]);
                    // The items come back camera first; the expected list puts Accelerometer
                    // first, so the request is expected to reorder them.
                    var body = Encoding.UTF8.GetBytes("{ \"total_count\": 2, \"items\": [ { \"name\": \"sample-camera\", \"full_name\": \"Welmelin/sample-camera\" }, { \"name\": \"Sample-Accelerometer\", \"full_name\": \"Welmelin/Sample-Accelerometer\" } ] }");
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                });

                var service = new GithubService
                {
                    HttpClientFactory = Answers<IHttpClientFactory>.With(call => new HttpClient { BaseAddress = new Uri(string.Format("http://127.0.0.1:{0}/", port)) })
                };
                // Search text "sample-" and organization "Welmelin"; the expected query is
                // "sample- in:name org:Welmelin" with 100 per page.
                var request = new PublicReposForOrganizationLoadRequest("sample-", "Welmelin");

                var repositories = (await request.LoadRepositoriesAsync(service)).ToArray();
                // Awaiting the server task makes any exception thrown while serving fail the test.
                await serving;

                Assert.Equal(new[] { "/search/repositories sample- in:name org:Welmelin 100" }, queries);
                Assert.Equal(new[] { "Welmelin/Sample-Accelerometer", "Welmelin/sample-camera" }, repositories.Select(repository => repository.FullName).ToArray());
            }
        }
    }
}
