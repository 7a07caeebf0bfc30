/*
 * Runs file-system changes (create directory, create or save a file, rename, copy, delete) as
 * asynchronous calls to a remote application file-system service, and reports each one through
 * events. Every public method turns its references into paths relative to the solution root, then
 * passes a delegate that makes the service call to ExecuteAsync. ExecuteAsync queues the call in
 * an auto-batch context and raises OperationExecuting. It raises OperationCompleted or
 * OperationFailed when the call finishes. The imported ServiceContext and ProgressHelper must be
 * set by composition before any method is called.
 */
namespace Telerik.BlackDragon.Client.Services
{
    using System;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Threading.Tasks;

    using Telerik.BlackDragon.Client;
    using Telerik.BlackDragon.Client.Core;
    using Telerik.BlackDragon.Client.Core.Services.ProgressNotification;
    using Telerik.BlackDragon.Client.IO;
    using Telerik.BlackDragon.Client.Notifications;
    using Telerik.BlackDragon.Client.ServerClient;
    using Telerik.BlackDragon.Common;
    using Telerik.BlackDragon.Common.Data;
    using Telerik.BlackDragon.Common.Data.FileSystemService;
    using Telerik.BlackDragon.Common.IO;

    /// <summary>
    /// One instance is exported under both contracts, so storage users and event listeners can
    /// share the same object.
    /// </summary>
    [Export(typeof(IServerStorage))]
    [Export(typeof(IServerStorageEventSource))]
    internal class ServerFileSystemStorage: IServerStorage, IServerStorageEventSource
    {
        /// <summary>
        /// Supplies the batch contexts and the executor that ExecuteAsync chains through for every
        /// remote call.
        /// </summary>
        [Import]
        public IHttpServiceContext ServiceContext
        {
            get;
            set;
        }

        /// <summary>
        /// Only used when an uploaded stream is larger than the threshold in OpenStream.
        /// </summary>
        [Import]
        public ProgressHelper ProgressHelper
        {
            get;
            set;
        }

        /// <summary>
        /// Raised synchronously on the calling thread once the call has been handed to the
        /// executor, before the task finishes.
        /// </summary>
        public event EventHandler<RemoteOperationEventArgs> OperationExecuting;
        /// <summary>
        /// This event and OperationFailed are raised from a task continuation, so handlers may run
        /// on a different thread than the caller.
        /// </summary>
        public event EventHandler<RemoteOperationEventArgs> OperationCompleted;
        public event EventHandler<RemoteOperationErrorEventArgs> OperationFailed;

        public Task CreateDirectory(ApplicationInfo applicationInfo, FileSystemReference reference)
        {
            // The path is computed before the delegate is built, so the lambda captures a finished
            // string rather than the references.
            string relativePath = GetRelativePath(applicationInfo, reference);
            return this.ExecuteAsync(
                    serviceContract =>
                    {
                        serviceContract.CreateDirectory(applicationInfo, relativePath);
                    },
                    RemoteStorageOperation.Create(reference));
        }

        /// <summary>
        /// Makes the same Save service call as Save. Only the reported operation differs, so
        /// listeners can tell a new file from an overwrite.
        /// </summary>
        public Task Create(ApplicationInfo applicationInfo, FileSystemReference reference, IFileContents contents)
        {
            string relativePath = GetRelativePath(applicationInfo, reference);
            // The content stream is opened immediately, not when the batched call actually runs.
            Stream contentStream = OpenStream(reference, contents);
            return this.ExecuteAsync(
                    serviceContract =>
                    {
                        serviceContract.Save(applicationInfo, relativePath, contentStream);
                    },
                    RemoteStorageOperation.Create(reference));
        }

        public Task Save(ApplicationInfo applicationInfo, FileSystemReference reference, IFileContents contents)
        {
            string relativePath = GetRelativePath(applicationInfo, reference);
            Stream contentStream = OpenStream(reference, contents);
            return this.ExecuteAsync(
                serviceContract =>
                {
                    serviceContract.Save(applicationInfo, relativePath, contentStream);
                },
                RemoteStorageOperation.Save(reference));
        }

        private Stream OpenStream(FileSystemReference reference, IFileContents contents)
        {
            var stream = contents.OpenRead();
            // The threshold is 200 * 1024 = 204800 bytes. A 150 KB file (153600 bytes) is returned
            // unwrapped, while a 1 MB file gets a progress entry named after the reference.
            // Reading Length requires a seekable stream.
            if (stream.Length > 200 * 1024)
            {
                var taskDescriptor = this.ProgressHelper.TrackProgress(reference.DisplayName);
                stream = new ProgressStream(stream, taskDescriptor);
            }
            return stream;
        }

        public Task Rename(ApplicationInfo applicationInfo, FileSystemReference source, FileSystemReference destination)
        {
            string sourcePath = GetRelativePath(applicationInfo, source);
            string destinationPath = GetRelativePath(applicationInfo, destination);
            return this.ExecuteAsync(
                serviceContract =>
                {
                    // Listeners receive both references through the Rename operation.
                    serviceContract.Rename(applicationInfo, sourcePath, null, destinationPath);
                },
                RemoteStorageOperation.Rename(source, destination));
        }

        public Task Copy(ApplicationInfo applicationInfo, FileSystemReference source, FileSystemReference destination)
        {
            string sourcePath = GetRelativePath(applicationInfo, source);
            string destinationPath = GetRelativePath(applicationInfo, destination);
            return this.ExecuteAsync(
                serviceContract =>
                {
                    serviceContract.Copy(applicationInfo, sourcePath, null, destinationPath);
                },
                RemoteStorageOperation.Copy(source, destination));
        }

        public Task Delete(ApplicationInfo applicationInfo, FileSystemReference reference)
        {
            string relativePath = GetRelativePath(applicationInfo, reference);
            return this.ExecuteAsync(
                serviceContract =>
                {
                    serviceContract.Remove(applicationInfo, relativePath);
                },
                RemoteStorageOperation.Delete(reference));
        }

        private static string GetRelativePath(ApplicationInfo applicationInfo, FileSystemReference reference)
        {
            // Server paths are taken relative to a directory reference built from the
            // application's solution name.
            var solutionRoot = FileSystemReference.CreateDirectory(applicationInfo.SolutionName);
            return reference.CreateRelativePath(solutionRoot);
        }

        private Task ExecuteAsync(Action<IApplicationFileSystemServiceContract> serviceSetup, RemoteStorageOperation storageOperation)
        {
            // Calls are grouped first under the file-system modification batch type and then under
            // the operation's source reference.
            var result = this.ServiceContext
                                .GetAutoBatchContext(BatchOperationType.FileSystemModification)
                                .GetAutoBatchContext(storageOperation.Source)
                                .GetExecutor<IApplicationFileSystemServiceContract>()
                                .ExecuteAsync(serviceSetup);

            this.RaiseOperationExecuting(storageOperation);
            // The returned task is the continuation, so it finishes only after the completion or
            // failure handlers have run. A failed service call is reported through OperationFailed
            // and does not fault the returned task.
            return result.ContinueWith(resultTask =>
                {
                    if (resultTask.HasCompletedSuccessfully())
                    {
                        this.RaiseOperationCompleted(storageOperation);
                    }
                    else
                    {
                        // Any outcome not counted as success lands here. For a cancelled task,
                        // Exception is null.
                        this.RaiseOperationFailed(storageOperation, resultTask.Exception);
                    }
                });
        }

        private void RaiseOperationExecuting(RemoteStorageOperation storageOperation)
        {
            // Copying the delegate to a local first keeps a handler that unsubscribes after the
            // null check from causing a null invocation.
            var handler = this.OperationExecuting;
            if (handler != null)
            {
                var eventArgs = new RemoteOperationEventArgs(storageOperation);
                handler(this, eventArgs);
            }
        }

        private void RaiseOperationCompleted(RemoteStorageOperation storageOperation)
        {
            var handler = this.OperationCompleted;
            if (handler != null)
            {
                var eventArgs = new RemoteOperationEventArgs(storageOperation);
                handler(this, eventArgs);
            }
        }

        private void RaiseOperationFailed(RemoteStorageOperation storageOperation, Exception storageException)
        {
            var handler = this.OperationFailed;
            if (handler != null)
            {
                var eventArgs = new RemoteOperationErrorEventArgs(storageOperation, storageException);
                handler(this, eventArgs);
            }
        }
    }
}
