/*
 * Fetches two JSON configuration documents from the configured server address and turns them into
 * typed settings objects. Each request builds its own HTTP client from the imported factory and
 * disposes it afterwards. A non-success status throws HttpRequestException before any parsing
 * happens. The server address is read on every call, so a change in the local configuration takes
 * effect on the next request.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel.Composition;
using System.Net.Http;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Everlive.Configuration;
using Telerik.BlackDragon.Common.ServiceModel.Http;
using Telerik.Ice.Client.Configuration;

namespace Telerik.BlackDragon.Client.Services
{
    [Export(typeof(IRemoteConfigurationService))]
    internal sealed class RemoteConfigurationService : IRemoteConfigurationService
    {
        [Import]
        public IHttpClientFactory HttpClientFactory { get; set; }

        [Import]
        public IConfigurationService ConfigurationService { get; set; }

        private Uri CommonConfiguration
        {
            // The document name is appended by string concatenation, so ServerAddress must be an
            // absolute URI; otherwise the Uri constructor throws UriFormatException.
            get { return new Uri(this.ConfigurationService.GeneralSection.ServerAddress + "/configuration.json"); }
        }

        private Uri EverliveConfiguration
        {
            get { return new Uri(this.ConfigurationService.GeneralSection.ServerAddress + "/everlive-configuration.json"); }
        }

        public async Task<IRemoteGeneralSection> GetGeneralSectionAsync()
        {
            using (var client = this.HttpClientFactory.CreateHttpClient())
            {
                var response = await client.GetAsync(this.CommonConfiguration);
                response.EnsureSuccessStatusCode();
                var stringContent = await response.Content.ReadAsStringAsync();

                return JsonConvert.DeserializeObject<RemoteGeneralSection>(stringContent);
            }
        }

        public async Task<IEverliveSection> GetEverliveSectionAsync()
        {
            using (var client = this.HttpClientFactory.CreateHttpClient())
            {
                var response = await client.GetAsync(this.EverliveConfiguration);
                response.EnsureSuccessStatusCode();
                var stringContent = await response.Content.ReadAsStringAsync();

                // The same JSON text is deserialized twice, once for each element type; Json.NET
                // skips properties a type does not declare, so each element picks up only its own
                // fields.
                var portalElement = JsonConvert.DeserializeObject<PortalElement>(stringContent);
                var serviceElement = JsonConvert.DeserializeObject<ServiceElement>(stringContent);

                var everliveSection = new EverliveSection();
                everliveSection.PortalElement = portalElement;
                everliveSection.ServiceElement = serviceElement;

                return everliveSection;
            }
        }
    }
}
