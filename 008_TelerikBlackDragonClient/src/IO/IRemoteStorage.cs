/*
 * The remote side of storage: it applies create, save, delete, rename, directory and copy
 * operations, and CanProcess tells whether it accepts a given reference. BeginBatchOperation and
 * EndBatchOperation group work, and their start and end have their own events. The success or
 * failure of each operation is reported through a separate event, and the storage is disposable.
 */
using System;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.IO
{
    public interface IRemoteStorage : IDisposable
    {
        FileSystemReference RootReference
        {
            get;
        }

        event EventHandler BatchOperationStarted;
        event EventHandler BatchOperationCompleted;
        event EventHandler<RemoteOperationEventArgs> RemoteStorageOperationCompleted;
        event EventHandler<RemoteOperationErrorEventArgs> RemoteStorageOperationFailed;

        void BeginBatchOperation();
        void EndBatchOperation(bool projectDeployed);
        bool CanProcess(FileSystemReference reference);
        void Create(FileSystemReference reference, IFileContents contents);
        void Save(FileSystemReference reference, IFileContents contents);
        void Delete(FileSystemReference reference);
        void Rename(FileSystemReference source, FileSystemReference destination);
        void CreateDirectory(FileSystemReference reference);
        void Copy(FileSystemReference source, FileSystemReference destination);
    }
}
