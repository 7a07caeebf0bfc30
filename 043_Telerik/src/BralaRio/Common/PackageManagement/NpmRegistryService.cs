/*
 * Fetches npm package and version metadata as JSON from the public registry, and scrapes the
 * npmjs.com search page's HTML into package entries with a total count. Both paths share one
 * HttpClient, which the injected factory creates on the first request. JSON lookups catch every
 * exception and return null. In the HTML search, a missing results list or row element throws,
 * while any failure reading the total only turns it into -1.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using HtmlAgilityPack;

using Newtonsoft.Json;

using Telerik.BlackDragon.Common.Data.NpmService;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.PackageManagement
{
    [Export(typeof(INpmRegistryService))]
    public class NpmRegistryService : INpmRegistryService
    {
        private const string ClassAttribute = "class";

        private const int UnknownTotalResultsCount = -1;

        private const string NpmRegistry = "https://registry.npmjs.org/{0}";
        /// <summary>
        /// {0} is the escaped query and {1} is the page number, inserted unchanged.
        /// </summary>
        private const string SearchEndpoint = @"https://www.npmjs.com/search?q={0}&page={1}";

        /// <summary>
        /// Lazy defers creating the client until the first call, and with default thread safety
        /// concurrent first calls share one instance.
        /// </summary>
        private readonly Lazy<HttpClient> httpClient;

        [ImportingConstructor]
        public NpmRegistryService(IHttpClientFactory httpClientFactory)
        {
            httpClient = new Lazy<HttpClient>(() => httpClientFactory.CreateHttpClient());
        }

        #region Implementation of INpmRegistryService

        public Task<NpmPackage> GetPackageInfo(string packageName)
        {
            var requestUrl = GetPackageRequestUrl(packageName);
            return GetString<NpmPackage>(requestUrl);
        }

        public Task<NpmVersion> GetVersionInfo(string packageName, string version)
        {
            // For "@scope/pkg" and "1.0.0", the path after the registry base becomes
            // "@scope%2Fpkg?version=1.0.0"; the version itself is not escaped.
            var requestUrl = string.Format("{0}?version={1}", GetPackageRequestUrl(packageName), version);
            return GetString<NpmVersion>(requestUrl);
        }

        /// <summary>
        /// Takes the first number in the results heading, including comma group separators, so "1,234 packages" yields 1234.
        /// </summary>
        private static readonly Regex resultsRegex = new Regex(@"(?<results>[0-9]+(?:,[0-9]{3})*)");

        public async Task<NpmSearchResult> QueryHtmlSearch(string query, int page)
        {
            var endpointRequest = string.Format(SearchEndpoint, Uri.EscapeDataString(query), page);
            var html = await httpClient.Value.GetStringAsync(endpointRequest);
            var htmlDocument = new HtmlDocument();
            htmlDocument.LoadHtml(html);

            var packageSearchResultsNode = GetNode(htmlDocument.DocumentNode, "ul", "search-results");

            var searchResults = new List<NpmSearchPackageEntry>();
            // Descendants also yields nested li elements, so any li inside an entry would be read
            // as an entry of its own.
            foreach (var listItem in packageSearchResultsNode.Descendants("li"))
            {
                int ratingValue;
                // Star text that can't be parsed gives a rating of 0, but a missing stars span
                // still throws.
                if (!int.TryParse(GetNode(listItem, "span", "stars").InnerText, out ratingValue))
                {
                    ratingValue = 0;
                }

                searchResults.Add(new NpmSearchPackageEntry
                                  {
                                      Name = GetNode(listItem, "a", "name").InnerText,
                                      Author = GetNode(listItem, "a", "author").InnerText,
                                      Version =
                                          GetNode(listItem, "span", "version").InnerText.TrimStart(
                                              "v",
                                              StringComparison.Ordinal),
                                      Rating = ratingValue
                                  });
            }

            int packageResultsCount;
            // The entries are already collected at this point, so a changed or missing heading
            // lowers the total to -1 rather than failing the search.
            try
            {
                var contentNode = GetNode(htmlDocument.DocumentNode, "div", "container content");
                var resultsNode = GetNode(contentNode, "h2", "centered ruled");
                var packageResultsCountMatch = resultsRegex.Match(resultsNode.InnerText);
                // Commas are stripped before parsing, so "1,234" becomes 1234; a number beyond the
                // int range also yields -1.
                if (!packageResultsCountMatch.Success ||
                    !int.TryParse(packageResultsCountMatch.Groups["results"].Value.Replace(",", ""), out packageResultsCount))
                {
                    packageResultsCount = UnknownTotalResultsCount;
                }
            }
            catch
            {
                packageResultsCount = UnknownTotalResultsCount;
            }

            return new NpmSearchResult
                   {
                       Results = searchResults,
                       Total = packageResultsCount
                   };
        }

        #endregion

        #region Helpers

        private static string GetPackageRequestUrl(string packageName)
        {
            // Only slashes are encoded, which keeps a scoped name such as "@scope/pkg" in one path
            // segment.
            return string.Format(NpmRegistry, packageName.Replace("/", "%2F"));
        }

        /// <summary>
        /// Returns null on any exception from building the URI, making the request or parsing the
        /// JSON. It also returns null when the body deserializes to null, as the literal null does.
        /// </summary>
        private async Task<TData> GetString<TData>(string requestUrl) where TData : class
        {
            try
            {
                var requestUri = new Uri(requestUrl).ForceCanonical();
                var response = await httpClient.Value.GetStringAsync(requestUri);
                var result = JsonConvert.DeserializeObject<TData>(response);
                if (result != null)
                {
                    return result;
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static HtmlNode GetNode(HtmlNode parent, string type, string className)
        {
            // The class attribute must equal className exactly, so an element with extra classes
            // won't match. Returns the first match in document order and throws
            // InvalidOperationException when there is none.
            return parent.Descendants(type).First(d => d.Attributes.Any(a => a.Name == ClassAttribute && a.Value == className));
        }

        #endregion
    }
}
