namespace Telerik.BlackDragon.Client.Mobile.iOS.Inspector
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using iMobileDeviceSharp.Transport;
    using Telerik.BlackDragon.Client.Mobile.WebInspector;

    /// <summary>
    /// The debugger connection to a NativeScript app's runtime on the device, over 023's
    /// <see cref="RemoteDebuggingConnection"/> (length-prefixed UTF-16 messages).
    /// </summary>
    internal class NativeScriptConnection : IConnection
    {
        private readonly RemoteDebuggingConnection connection;
        private int disposed;

        public NativeScriptConnection(IStreamConnection stream)
        {
            this.connection = new RemoteDebuggingConnection(stream);
            this.connection.Closed += this.OnConnectionClosed;
            // The receive loop is not awaited; a failure in it is reported through Faulted.
            Task.Run(this.ReceiveAsync);
        }

        public event EventHandler Closed;

        public event EventHandler<EventArgs<Exception>> Faulted;

        public event EventHandler<EventArgs<string>> MessageReceived;

        public Task SendAsync(string message)
        {
            return this.connection.SendAsync(message);
        }

        /// <summary>
        /// Closed is raised once, however often this is called.
        /// </summary>
        public void Dispose()
        {
            if (Interlocked.Exchange(ref this.disposed, 1) == 0)
            {
                this.connection.Closed -= this.OnConnectionClosed;
                this.connection.Dispose();
                this.Closed?.Invoke(this, EventArgs.Empty);
            }
        }

        private async Task ReceiveAsync()
        {
            try
            {
                while (this.disposed == 0 && this.connection.IsConnected)
                {
                    var message = await this.connection.ReceiveAsync();
                    if (!this.connection.IsConnected)
                    {
                        break;
                    }

                    this.MessageReceived?.Invoke(this, new EventArgs<string>(message));
                }
            }
            catch (ObjectDisposedException)
            {
                // Disposed while a read was pending.
            }
            catch (Exception exception)
            {
                this.Faulted?.Invoke(this, new EventArgs<Exception>(exception));
            }

            this.Dispose();
        }

        private void OnConnectionClosed(object sender, EventArgs e)
        {
            this.Dispose();
        }
    }
}
