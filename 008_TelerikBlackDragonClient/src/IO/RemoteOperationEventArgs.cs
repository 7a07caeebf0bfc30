using System;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.IO
{
    /// <summary>
    /// Arguments passed to the performed remote storage operation consumers. 
    /// </summary>
    public class RemoteOperationEventArgs : EventArgs
    {
        /// <summary>
        /// The value is set once in the constructor and is immutable after that.
        /// </summary>
        private readonly RemoteStorageOperation operation;

        /// <summary>
        /// The storage operation that was performed on <see cref="RemoteStorage"/>.
        /// </summary>
        public RemoteStorageOperation Operation
        {
            get { return operation; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteOperationEventArgs"/> class.
        /// </summary>
        /// <param name="operation">The storage operation that was performed on <see cref="RemoteStorage"/>.</param>
        public RemoteOperationEventArgs(RemoteStorageOperation operation)
        {
            this.operation = operation;
        }
    }

    /// <summary>
    /// Arguments passed when an error occurs when a remote operation is performed. 
    /// </summary>
    public class RemoteOperationErrorEventArgs : RemoteOperationEventArgs
    {
        /// <summary>
        /// The value is stored as given; null is not rejected.
        /// </summary>
        private readonly Exception exception;

        /// <summary>
        /// An exception that is being thrown by <see cref="RemoteStorageOperation"/>.
        /// </summary>
        public Exception Exception
        {
            get { return exception; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteOperationErrorEventArgs"/> 
        /// which can then be passed to the event handlers of failed<see cref="RemoteStorageOperation"/>.
        /// </summary>
        /// <param name="operation">The storage operation that caused the error.</param>
        /// <param name="exception">The exception that occurred.</param>
        public RemoteOperationErrorEventArgs(RemoteStorageOperation operation, Exception exception)
            : base(operation)
        {
            this.exception = exception;
        }
    }
}
