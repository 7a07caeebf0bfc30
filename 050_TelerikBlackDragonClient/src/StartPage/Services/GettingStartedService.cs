namespace Telerik.BlackDragon.Client.StartPage.Services
{
    using System;
    using System.ComponentModel.Composition;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Client.Mobile.Services;
    using Telerik.BlackDragon.Common.IO;
    /// <summary>
    /// Provides information about the basics of the development using Telerik AppBuilder.
    /// </summary>
    [Export(typeof(IGettingStartedService))]
    public class GettingStartedService : IGettingStartedService
    {
        /// <summary>
        /// Name of the remote resource passed to the resource service; the service decides where it
        /// is fetched from.
        /// </summary>
        private const string DocumentationLinksResourceFileName = "getting-started.json";

        [Import]
        public IRemoteResourceService FileResourcesService { get; set; }

        /// <summary>
        /// Retrieves AppBuilder documentation links in JSON format.
        /// </summary>
        /// <returns>The documentation links JSON, or an empty string if the resource is not available.</returns>
        public async Task<string> GetDocumentationLinksJson()
        {
            // The service may return null when the resource is not available; that case is handled
            // below instead of throwing.
            var documentationLinksJsonFileContents = await this.FileResourcesService.GetRemoteResourceContentsAsync(DocumentationLinksResourceFileName);

            // A missing resource becomes an empty string, so callers test for empty text rather
            // than null.
            var documentationLinksJson = 
                documentationLinksJsonFileContents != null ? documentationLinksJsonFileContents.AsString() : string.Empty;

            return documentationLinksJson;
        }
    }
}
