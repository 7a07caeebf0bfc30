/*
 * A disposable cache that hands out one resource task per URL and transpile flag.
 */
using System;

namespace Telerik.BlackDragon.Client.Mobile.DebugOnDevice.ResourcesCache
{
    public interface IResourcesCache : IDisposable
    {
        IResourceTask GetResourceTask(string resourceUrl, bool transpile);
    }
}
