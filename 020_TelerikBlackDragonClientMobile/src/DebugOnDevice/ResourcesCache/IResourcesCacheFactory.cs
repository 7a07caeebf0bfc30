/*
 * Creates a resources cache bound to a given dev tools URL.
 */
namespace Telerik.BlackDragon.Client.Mobile.DebugOnDevice.ResourcesCache
{
    public interface IResourcesCacheFactory
    {
        IResourcesCache Create(string devToolsUrl);
    }
}
