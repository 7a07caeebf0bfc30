/*
 * Fetches how often one npm package was downloaded in the last month from the public npm downloads
 * API and returns that count as an int. It returns 0 when the request fails, when parsing fails or
 * when the response has nothing in it. The HTTP client is built through the injected factory on
 * first use and then reused for every later call.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.PackageManagement
{
    [Export(typeof(INpmDownloadsService))]
    public class NpmDownloadsService : INpmDownloadsService
    {
        private const string ApiNpmJsEndpoint = @"https://api.npmjs.org/downloads/point/last-month/{0}";

        private readonly Lazy<HttpClient> httpClient;

        [ImportingConstructor]
        public NpmDownloadsService(IHttpClientFactory httpClientFactory)
        {
            this.httpClient = new Lazy<HttpClient>(() => httpClientFactory.CreateHttpClient());
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public async Task<int> GetNumberOfDownloads(string packageName)
        {
            // A scoped name such as "@scope/pkg" contains a slash. The slash is escaped as %2F so
            // the whole name goes into the single placeholder of the endpoint.
            var url = new Uri(string.Format(ApiNpmJsEndpoint, packageName.Replace("/", "%2F"))).ForceCanonical();

            try
            {
                var json = await this.httpClient.Value.GetStringAsync(url);

                var entry = JsonConvert.DeserializeObject<dynamic>(json);
                if (entry != null)
                {
                    // The dynamic conversion to int happens here. If it fails, or the request or
                    // parsing fails, the empty catch swallows the error and the method returns 0.
                    return entry.downloads;
                }
            }
            catch
            {
            }

            return 0;
        }
    }
}
