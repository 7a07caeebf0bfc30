/*
 * Runs a paged, sorted npm package search. It builds a query URL from the arguments, fetches it
 * over a lazily created HttpClient and deserializes the JSON body into a search result.
 */
using System;
using System.ComponentModel.Composition;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json;

using Telerik.BlackDragon.Common.Data.NpmService;
using Telerik.BlackDragon.Common.ServiceModel.Http;

using Uri = System.Uri;

namespace Telerik.BlackDragon.Common.PackageManagement
{
    [Export(typeof(INpmSearchService))]
    public class NpmSearchService : INpmSearchService
    {
        private readonly Lazy<HttpClient> httpClient;

        [ImportingConstructor]
        public NpmSearchService(IHttpClientFactory httpClientFactory)
        {
            // The factory builds the client on the first query, not at construction.
            httpClient = new Lazy<HttpClient>(() => httpClientFactory.CreateHttpClient());
        }

        public async Task<NpmSearchResult> QueryAsync(string nameFilter, int startIndex, int size, SortOrder sortOrder)
        {
            string queryString = NpmSearchQueryStringFactory.CreateQueryString(nameFilter, startIndex, size, sortOrder);
            var response = await httpClient.Value.GetStringAsync(queryString);
            // Unlike NpmRegistryService, HTTP and JSON errors propagate to the caller, and a JSON
            // body of null returns null.
            return JsonConvert.DeserializeObject<NpmSearchResult>(response);
        }
    }
}
