using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.IO
{
    /// <summary>
    /// Provides extensions for the <see cref="IRemoteStorage"/> service.
    /// </summary>
    public static class RemoteStorageExtensions
    {
        /// <summary>
        /// Determines whether the give remote storage is able to process all the specified references.
        /// </summary>
        /// <param name="remoteStorage">The remote storage.</param>
        /// <param name="references">The references to file system entities.</param>
        /// <returns></returns>
        public static bool CanProcess(this IRemoteStorage remoteStorage, IEnumerable<FileSystemReference> references)
        {
            // Returns true for an empty sequence.
            return references.All(remoteStorage.CanProcess);
        }

        /// <summary>
        /// Determines whether the give remote storage is able to process all the specified references.
        /// </summary>
        /// <param name="remoteStorage">The remote storage.</param>
        /// <param name="references">The references to file system entities.</param>
        /// <returns></returns>
        public static bool CanProcess(this IRemoteStorage remoteStorage, params FileSystemReference[] references)
        {
            return CanProcess(remoteStorage, references.AsEnumerable());
        }

        /// <summary>
        /// Retrieves from the specified <paramref name="references"/> only the ones which the given remote storage can 
        /// process.
        /// </summary>
        /// <param name="remoteStorage">The remote storage.</param>
        /// <param name="references">The references to file system entities.</param>
        /// <returns></returns>
        public static IEnumerable<FileSystemReference> ForProcessing(
            this IRemoteStorage remoteStorage,
            IEnumerable<FileSystemReference> references)
        {
            // Deferred; CanProcess is evaluated on each enumeration, not when this is called.
            return references.Where(remoteStorage.CanProcess);
        }

        /// <summary>
        /// Executes the specified <paramref name="action"/> as batch operation.
        /// </summary>
        /// <param name="remoteStorage">The remote storage.</param>
        /// <param name="action">The action.</param>
        /// <param name="projectDeployed">if set to <c>true</c> [project deployed].</param>
        /// <returns></returns>
        public static async Task ExecuteAsBatchOperationAsync(
            this IRemoteStorage remoteStorage,
            Func<Task> action,
            bool projectDeployed = false)
        {
            try
            {
                // Begin is inside the try, so End still runs if Begin itself throws; the storage
                // must tolerate an End without a successful Begin.
                remoteStorage.BeginBatchOperation();
                // ConfigureAwait(true) resumes on the captured context, so EndBatchOperation runs
                // on the caller's thread, such as the UI thread.
                await action().ConfigureAwait(true);
            }
            finally
            {
                // Runs whether the action succeeds, throws or is canceled, so every batch begun
                // here is closed and the exception still propagates.
                remoteStorage.EndBatchOperation(projectDeployed);
            }
        }

        /// <summary>
        /// Executes the specified <paramref name="action"/> as batch operation.
        /// </summary>
        /// <param name="remoteStorage">The remote storage.</param>
        /// <param name="action">The action.</param>
        /// <param name="projectDeployed">if set to <c>true</c> [project deployed].</param>
        public static void ExecuteAsBatchOperation(this IRemoteStorage remoteStorage, Action action, bool projectDeployed = false)
        {
            try
            {
                remoteStorage.BeginBatchOperation();
                // Synchronous counterpart: the batch ends once the action returns, so work it
                // starts without waiting may finish outside the batch.
                action();
            }
            finally
            {
                remoteStorage.EndBatchOperation(projectDeployed);
            }
        }
    }
}
