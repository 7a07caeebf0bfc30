/*
 * Raises events as a server storage operation starts executing, completes or fails; failures carry
 * error event arguments.
 */
using System;
using Telerik.BlackDragon.Client.IO;

namespace Telerik.BlackDragon.Client.Notifications
{
    public interface IServerStorageEventSource
    {
        event EventHandler<RemoteOperationEventArgs> OperationExecuting;
        event EventHandler<RemoteOperationEventArgs> OperationCompleted;
        event EventHandler<RemoteOperationErrorEventArgs> OperationFailed;
    }
}
