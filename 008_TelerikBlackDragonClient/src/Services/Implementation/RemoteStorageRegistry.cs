namespace Telerik.BlackDragon.Client.Services.Implementation
{
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.IO;

    /// <summary>
    /// Defines the implementation of a basic service responsible for registering new remote storage.
    /// </summary>
    /// <seealso cref="ObjectRegistryBase{IRemoteStorage}" />
    [Export(typeof(IRemoteStorageRegistry))]
    internal class RemoteStorageRegistry : ObjectRegistryBase<IRemoteStorage>, IRemoteStorageRegistry
    {
    }
}
