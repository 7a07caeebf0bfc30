namespace Telerik.BlackDragon.Client.Mobile
{
    using System;

    /// <summary>
    /// Provides a base implementation for mobile log receivers.
    /// </summary>
    public abstract class LogReceiverBase : ILogReceiver
    {
        /// <inheritdoc />
        public event EventHandler<MobileLogEventArgs> LogReceived;

        /// <summary>
        /// Raises the <see cref="LogReceived"/> event.
        /// </summary>
        /// <param name="log">The log message.</param>
        protected void RaiseLogReceived(MobileLogEventArgs log)
        {
            // Copying the delegate through ?. keeps a handler removed on another thread from
            // causing a null call.
            this.LogReceived?.Invoke(this, log);
        }

        /// <summary>
        /// Performs cleanup when the log reception is terminated.
        /// </summary>
        public virtual void Close()
        {
        }

        /// <inheritdoc />
        public void Dispose()
        {
            this.Dispose(true);
            // Suppressing finalization is safe because disposal is already done and the class has
            // no finalizer of its own.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Performs object disposal.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> the object has been initiated disposal.</param>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
