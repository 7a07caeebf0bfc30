/*
 * Creates a resources cache for a dev tools URL and satisfies its imports through the composition
 * service before returning it, so its imported members are set on return.
 */
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.Mobile.DebugOnDevice.ResourcesCache
{
    [Export(typeof(IResourcesCacheFactory))]
    public class ResourcesCacheFactory : IResourcesCacheFactory
    {
        [Import]
        public ICompositionService CompositionService { get; set; }

        public IResourcesCache Create(string devToolsUrl)
        {
            var resourcesCache = new ResourcesCache(devToolsUrl);
            this.CompositionService.SatisfyImportsOnce(resourcesCache);

            return resourcesCache;
        }
    }
}
