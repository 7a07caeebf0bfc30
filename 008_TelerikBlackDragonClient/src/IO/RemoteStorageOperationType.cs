/*
 * Kinds of remote storage operation, including enqueuing and dequeuing batches.
 */
namespace Telerik.BlackDragon.Client.IO
{
    public enum RemoteStorageOperationType
    {
        EnqueueBatch,
        Save,
        Delete,
        Rename,
        Create,
        Copy,
        DequeueBatch,
    }
}
