/*
 * Receives batches of server file system changes as sequences of references. OnRenamed gets the
 * old references and the new ones as two separate sequences.
 */
using System.Collections.Generic;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Notifications
{
    public interface IServerFileSystemNotification
    {
        void OnCreated(IEnumerable<FileSystemReference> references);
        void OnModified(IEnumerable<FileSystemReference> references);
        void OnDeleted(IEnumerable<FileSystemReference> references);
        void OnRenamed(IEnumerable<FileSystemReference> sources, IEnumerable<FileSystemReference> targets);
        void OnSynchronized(IEnumerable<FileSystemReference> sources);
    }
}
