using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.IO
{
    /// <summary>
    /// Holds the remote storages (devices, server) that file operations are mirrored to.
    /// </summary>
    public interface IRemoteStorageRegistry : IObjectRegistry<IRemoteStorage>
    {
    }
}
