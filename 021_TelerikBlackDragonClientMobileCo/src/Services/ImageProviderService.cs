/*
 * Loads the platform image definitions from the remote resource file "image-definitions.json" and
 * parses them from JSON into PlatformImageDefinition objects. The download and parse are wrapped
 * in a Lazy task, so they start on the first GetPlatformImageDefinitionsAsync call, and every
 * caller awaits that same task. FileResourcesService is injected as a property rather than through
 * the constructor, so it must be set before that first call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Telerik.BlackDragon.Client.Mobile.Services;
using Telerik.BlackDragon.Common.Data.ImageService;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.Services
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IImageProviderService))]
    public class ImageProviderService : IImageProviderService
    {
        private const string ImageDefinitionsResourceFileName = "image-definitions.json";

        /// <summary>
        /// Lazy uses its default thread-safe mode here, so the factory runs once. If the load
        /// fails, the faulted task is cached, and every later await rethrows the same error.
        /// </summary>
        private readonly Lazy<Task<IEnumerable<PlatformImageDefinition>>> loadImageDefinitionsTask;

        [Import]
        public IRemoteResourceService FileResourcesService { get; set; }

        public ImageProviderService()
        {
            // Only the delegate is stored at this point, because the injected service is not yet
            // available inside the constructor.
            this.loadImageDefinitionsTask = new Lazy<Task<IEnumerable<PlatformImageDefinition>>>(this.GetImageDefinitionsAsync);
        }

        public async Task<IEnumerable<PlatformImageDefinition>> GetPlatformImageDefinitionsAsync()
        {
            return await this.loadImageDefinitionsTask.Value;
        }

        private async Task<IEnumerable<PlatformImageDefinition>> GetImageDefinitionsAsync()
        {
            var file = await this.FileResourcesService.GetRemoteResourceContentsAsync(ImageDefinitionsResourceFileName);
            var fileContents = file.AsString();

            // The whole file is parsed as one JSON array of definitions.
            return JsonConvert.DeserializeObject<IEnumerable<PlatformImageDefinition>>(fileContents);
        }
    }
}
