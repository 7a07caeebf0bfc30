/*
 * Extension methods that pick, from the registry's Items, the remote storages able to handle given
 * file system references and run an action on them. Batch begin and end select a storage when it
 * can process at least one of the references, so an empty reference list reaches no storage. The
 * shorter EndBatchOperation passes projectDeployed as false. The ForEach helpers filter on one
 * reference or on a source and destination pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.IO
{
    public static class RemoteStorageRegistryExtensions
    {
        public static void BeginBatchOperation(this IRemoteStorageRegistry registry, IEnumerable<FileSystemReference> references)
        {
            // Any stops at the first reference a storage accepts, and the references sequence is
            // enumerated again for each storage in Items.
            registry.Items
                .Where(storage => references.Any(storage.CanProcess))
                .ForEach(storage => storage.BeginBatchOperation());
        }

        public static void EndBatchOperation(this IRemoteStorageRegistry registry, IEnumerable<FileSystemReference> references, bool projectDeployed)
        {
            registry.Items
                .Where(storage => references.Any(storage.CanProcess))
                .ForEach(storage => storage.EndBatchOperation(projectDeployed));
        }

        public static void EndBatchOperation(this IRemoteStorageRegistry registry, IEnumerable<FileSystemReference> references)
        {
            registry.EndBatchOperation(references, false);
        }

        public static void ForEach(this IRemoteStorageRegistry registry, FileSystemReference reference, Action<IRemoteStorage> operation)
        {
            registry.Items
                .Where(storage => storage.CanProcess(reference))
                .ForEach(storage => operation(storage));
        }

        public static void ForEach(this IRemoteStorageRegistry registry, FileSystemReference source, FileSystemReference destionation, Action<IRemoteStorage> operation)
        {
            registry.Items
                .Where(storage => storage.CanProcess(source, destionation))
                .ForEach(storage => operation(storage));
        }
    }
}
