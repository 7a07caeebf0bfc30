/*
 * Wraps a remote REST API for accounts, apps, workspaces and the current user behind an exported
 * MEF interface. Each public method picks a relative path and hands it to one of four private HTTP
 * helpers. Each helper builds a fresh client, sends one request and throws on a non-success
 * status; the GET and POST helpers also deserialize the JSON body. Every client comes from
 * CreateClientAsync, which reads the API address from remote configuration and copies the cookies
 * held for the configured server address onto that API address. The imported services must be set
 * before any call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telerik.BlackDragon.Client.ServerClient;

using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;

using Telerik.Ice.Client.Configuration;

using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.TapService;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Client.Services
{
    [Export(typeof(ITapRemoteClient))]
    internal class TapRemoteClient : ITapRemoteClient
    {
        [Import]
        public IConfigurationService ConfigurationService { get; set; }

        [Import]
        public IHttpClientFactory HttpClientFactory { get; set; }

        [Import]
        public ICookieManager CookieManager { get; set; }

        /// <summary>
        /// The id fills the {0} placeholder. The three app paths that read "/api/apps/{0}" differ
        /// only in the HTTP verb used with them.
        /// </summary>
        private const string GetUsersRequestFormat = "/api/accounts/{0}/users-with-role";
        private const string GetApplicationsRequestFormat = "/api/accounts/{0}/apps";
        private const string CreateApplicationRequestFormat = "/api/apps";
        private const string GetApplicationRequestFormat = "/api/apps/{0}";
        private const string UpdateApplicationRequestFormat = "/api/apps/{0}";
        private const string DeleteApplicationRequestFormat = "/api/apps/{0}";

        /// <summary>
        /// This path has no placeholder because PostAsync does no formatting; the account id
        /// travels in the request body instead.
        /// </summary>
        private const string GetOrCreateDefaultWorkspaceRequest = "/api/workspaces/default";

        private const string GetCurrentUserRequest = "/api/users/current";

        public Task<IEnumerable<Collaborator>> GetUsers(string accountId)
        {
            return GetAsync<IEnumerable<Collaborator>>(GetUsersRequestFormat, accountId);
        }

        public Task<IEnumerable<TapApplication>> GetApplications(string accountId)
        {
            return GetAsync<IEnumerable<TapApplication>>(GetApplicationsRequestFormat, accountId);
        }

        public Task<TapApplication> CreateApplication(TapApplication tapApplication)
        {
            return PostAsync<TapApplication, TapApplication>(CreateApplicationRequestFormat, tapApplication);
        }

        public Task<TapApplication> GetApplication(string appId)
        {
            return GetAsync<TapApplication>(GetApplicationRequestFormat, appId);
        }

        public Task UpdateApplication(TapApplication application)
        {
            // The id comes from application.Id, so a null application throws before any request is
            // sent.
            return PutAsync(UpdateApplicationRequestFormat, application, application.Id);
        }

        public Task DeleteApplication(string appId)
        {
            return DeleteAsync(DeleteApplicationRequestFormat, appId);
        }

        public Task<TapWorkspaceData> GetOrCreateDefaultWorkspace(string accountId)
        {
            // The anonymous object is serialized as JSON with a single accountId property.
            return PostAsync<object, TapWorkspaceData>(
                GetOrCreateDefaultWorkspaceRequest,
                new { accountId });
        }

        public async Task<TapUserSettings> GetUserSettings()
        {
            // The whole profile is read as an untyped JToken and only its "settings" subtree is
            // kept. If that key is absent, SelectToken returns null and the ToString call below
            // throws.
            var profile = await GetAsync<JToken>(GetCurrentUserRequest);
            var settings = profile.SelectToken("settings");
            // The subtree is turned back into JSON text and then deserialized into the typed
            // settings.
            var result = JsonConvert.DeserializeObject<TapUserSettings>(settings.ToString());
            return result;
        }

        /// <summary>
        /// The arguments are applied with string.Format. For example, GetUsersRequestFormat with
        /// "42" yields "/api/accounts/42/users-with-role", which resolves against the client's
        /// BaseAddress.
        /// </summary>
        private async Task<TResult> GetAsync<TResult>(string requestFormat, params object[] requestArguments)
        {
            var client = await CreateClientAsync().OnDefaultScheduler();
            // A new client is created for each request and disposed when the request finishes.
            using (client)
            {
                var requestUrl = string.Format(requestFormat, requestArguments);
                using (var response = await client.GetAsync(requestUrl).OnDefaultScheduler())
                {
                    // On a non-2xx status this throws HttpRequestException, so the body is never
                    // read and the exception surfaces through the returned task.
                    response.EnsureSuccessStatusCode();
                    var jsonContent = await response.Content.ReadAsStringAsync().OnDefaultScheduler();
                    var result = JsonConvert.DeserializeObject<TResult>(jsonContent);
                    return result;
                }
            }
        }

        /// <summary>
        /// The URL is used as given, without formatting.
        /// </summary>
        private async Task<TResult> PostAsync<TData, TResult>(string requestUrl, TData requestData)
        {
            var client = await CreateClientAsync().OnDefaultScheduler();
            using (client)
            {
                using (var response = await client.PostAsJsonAsync(requestUrl, requestData).OnDefaultScheduler())
                {
                    response.EnsureSuccessStatusCode();
                    var jsonContent = await response.Content.ReadAsStringAsync().OnDefaultScheduler();
                    var result = JsonConvert.DeserializeObject<TResult>(jsonContent);
                    return result;
                }
            }
        }
		/// <summary>
		/// The data comes before the params arguments because a params array must be the last
		/// parameter. The response body is ignored.
		/// </summary>
		private async Task PutAsync<TData>(string requestFormat, TData requestData, params object[] requestArguments)
        {
            var client = await CreateClientAsync().OnDefaultScheduler();
            using (client)
            {
                var finalRequestUrl = string.Format(requestFormat, requestArguments);
                using (var response = await client.PutAsJsonAsync(finalRequestUrl, requestData).OnDefaultScheduler())
                {
                    response.EnsureSuccessStatusCode();
                }
            }
        }
        
        /// <summary>
        /// Only the status code is checked; nothing is read from the response.
        /// </summary>
        private async Task DeleteAsync(string requestFormat, params object[] requestArguments)
        {
            var client = await CreateClientAsync().OnDefaultScheduler();
            using (client)
            {
                var requestUrl = string.Format(requestFormat, requestArguments);
                using (var response = await client.DeleteAsync(requestUrl).OnDefaultScheduler())
                {
                    response.EnsureSuccessStatusCode();
                }
            }
        }

        private async Task<HttpClient> CreateClientAsync()
        {
            // The remote configuration sections are fetched again for every request.
            var outConfigs = await ConfigurationService.GetRemoteSectionsAsync().OnDefaultScheduler();

            var remoteCloudSettings = outConfigs.GetSection<IRemoteGeneralSection>();

            var platformUri = new Uri(remoteCloudSettings.TapApiAddress);

            // Cookies are looked up under the general ServerAddress, not under TapApiAddress where
            // they will be sent.
            var serverUriForCookies = new Uri(ConfigurationService.GeneralSection.ServerAddress);
            var serverCookies = CookieManager.Cookies.GetCookies(serverUriForCookies);
            var client = HttpClientFactory.CreateHttpClient((httpHandler) =>
            {
                foreach (Cookie serverCookie in serverCookies)
                {
                    // Only the name and value are copied, so the domain, path and expiry are
                    // dropped. CookieContainer.Add then scopes each cookie to platformUri.
                    Cookie platformCookie = new Cookie(serverCookie.Name, serverCookie.Value);
                    httpHandler.CookieContainer.Add(platformUri, platformCookie);
                }
            });
            // Every request path starts with "/", so it resolves from the root of this address and
            // replaces any path segment that TapApiAddress contains.
            client.BaseAddress = platformUri;

            return client;
        }
    }
}
