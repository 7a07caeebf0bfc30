using System.Linq;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.IO
{
    /// <summary>
    /// Represents a remote storage operation such as save, rename, create, delete or copy.
    /// </summary>
    public class RemoteStorageOperation
    {
        /// <summary>
        /// Gets the operation's type.
        /// </summary>
        public RemoteStorageOperationType Type { get; private set; }

        /// <summary>
        /// Gets the first operand if such exists.
        /// </summary>
        public FileSystemReference Source { get; private set; }

        /// <summary>
        /// Gets the second operand if such exists.
        /// </summary>
        public FileSystemReference Target { get; private set; }

        /// <summary>
        /// Used for batch markers, which have no operands.
        /// </summary>
        private RemoteStorageOperation(RemoteStorageOperationType type)
            : this(type, null, null)
        {
        }

        /// <summary>
        /// Single-operand operations leave Target null.
        /// </summary>
        private RemoteStorageOperation(RemoteStorageOperationType type, FileSystemReference source)
            : this(type, source, null)
        {
        }

        /// <summary>
        /// Instances are created only through the static factories, so Type always matches the
        /// operands that were supplied.
        /// </summary>
        private RemoteStorageOperation(RemoteStorageOperationType type, FileSystemReference source, FileSystemReference target)
        {
            this.Type = type;
            this.Source = source;
            this.Target = target;
        }

        /// <summary>
        /// Gets an operation for saving a file.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns>The operation.</returns>
        public static RemoteStorageOperation Save(FileSystemReference file)
        {
            return new RemoteStorageOperation(RemoteStorageOperationType.Save, file);
        }

        /// <summary>
        /// Gets an operation for deleting a file or folder.
        /// </summary>
        /// <param name="file">The file or folder.</param>
        /// <returns>The operation.</returns>
        public static RemoteStorageOperation Delete(FileSystemReference file)
        {
            return new RemoteStorageOperation(RemoteStorageOperationType.Delete, file);
        }

        /// <summary>
        /// Gets an operation for creating a file or folder.
        /// </summary>
        /// <param name="file">The file or folder.</param>
        /// <returns>The operation.</returns>
        public static RemoteStorageOperation Create(FileSystemReference file)
        {
            return new RemoteStorageOperation(RemoteStorageOperationType.Create, file);
        }

        /// <summary>
        /// Gets an operation for renaming a file or folder.
        /// </summary>
        /// <param name="from">The original file or folder.</param>
        /// <param name="to">The file or folder resulting from the operation.</param>
        /// <returns>The operation.</returns>
        public static RemoteStorageOperation Rename(FileSystemReference @from, FileSystemReference to)
        {
            // Source is the old reference and Target the new one.
            return new RemoteStorageOperation(RemoteStorageOperationType.Rename, @from, to);
        }

        /// <summary>
        /// Gets an operation for copying a file or folder.
        /// </summary>
        /// <param name="from">The original file or folder.</param>
        /// <param name="to">The file or folder resulting from the operation.</param>
        /// <returns>The operation.</returns>
        public static RemoteStorageOperation Copy(FileSystemReference from, FileSystemReference to)
        {
            // Source is the original, Target the copy.
            return new RemoteStorageOperation(RemoteStorageOperationType.Copy, @from, to);
        }

        /// <summary>
        /// Gets an operation for enqueueing a batch operation.
        /// </summary>
        /// <returns>The operation.</returns>
        public static RemoteStorageOperation EnqueueBatchOperation()
        {
            // Markers bracket a group of operations; no operands, so Source and Target are null.
            return new RemoteStorageOperation(RemoteStorageOperationType.EnqueueBatch);
        }

        /// <summary>
        /// Gets an operation for dequeueing a batch operation.
        /// </summary>
        /// <returns>The operation.</returns>
        public static RemoteStorageOperation DequeueBatchOperation()
        {
            return new RemoteStorageOperation(RemoteStorageOperationType.DequeueBatch);
        }
    }
}
