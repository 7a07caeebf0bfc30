/*
 * One resource fetch: a cached flag, a transpile flag and the pending content stream.
 */
using System.IO;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Mobile.DebugOnDevice.ResourcesCache
{
    public interface IResourceTask
    {
        bool IsCached { get; }
        bool Transpile { get; }
        Task<Stream> Task { get; }
    }
}
