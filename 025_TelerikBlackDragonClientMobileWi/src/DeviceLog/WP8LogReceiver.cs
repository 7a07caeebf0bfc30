/*
 * Streams log text from a Windows Phone 8 device over a socket on port 6510 and raises each
 * message as a log event. The constructor starts a background loop that connects, retrying every
 * three seconds until it succeeds. It then reads messages until the device closes the connection,
 * after which it reconnects, while an error status ends the loop for good. Dispose sets a volatile
 * flag that every loop checks, and disposes the current connection.
 */
using System;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.DeviceLog
{
    internal class WP8LogReceiver : LogReceiverBase
    {
        private const int DevicePort = 6510;

        private readonly WP8Device device;

        private readonly TimeSpan delayBetweenConnectionAttempts = TimeSpan.FromSeconds(3);
        /// <summary>
        /// Set by Dispose and polled by each loop, so setting it stops connecting, retrying and
        /// receiving at their next check.
        /// </summary>
        private volatile bool isDisposed;

        private LogReceiverConnection connection;

        public WP8LogReceiver(WP8Device device)
        {
            this.device = device;

            // Not awaited, so the loop runs in the background and the constructor returns at once.
            this.StartCommunicationAsync();
        }

        private async Task StartCommunicationAsync()
        {
            var connectionClosed = true;
            // Repeats only when receiving ended with ConnectionClosed (true); an Error status
            // returns false, so no reconnect follows.
            while (!this.isDisposed && connectionClosed)
            {
                // Connect to the device
                await this.StartConnectingAsync().OnDefaultScheduler();

                // Receive data until the device closes the connection or an error occurs
                connectionClosed = await this.StartReceivingAsync().OnDefaultScheduler();
            }
        }

        private async Task StartConnectingAsync()
        {
            // The endpoint is resolved once per call, and the same connection object is reused for
            // every retry.
            var ep = await this.device.GetEndPoint(DevicePort).OnDefaultScheduler();
            var newConnection = new LogReceiverConnection();
            while (!this.isDisposed)
            {
                var connected = await newConnection.ConnectAsync(ep).OnDefaultScheduler();
                if (connected)
                {
                    this.connection = newConnection;
                    break;
                }

                // If can't connect, wait for a while before making another attempt
                await Task.Delay(this.delayBetweenConnectionAttempts);
            }
        }

        private async Task<bool> StartReceivingAsync()
        {
            // use OnDefaultScheduler() because WP8SocketConnection's ReceiveAsync() can't be used from UI thread
            while (!this.isDisposed)
            {
                var message = await this.connection.ReceiveAsync().OnDefaultScheduler();
                if (message.Status == WP8SocketStatus.ConnectionClosed)
                {
                    // Disposed before returning so that the next StartConnectingAsync call assigns
                    // a fresh connection.
                    this.connection.Dispose();
                    return true;
                }

                if (message.Status == WP8SocketStatus.Error)
                {
                    return false;
                }

                this.RaiseLogReceived(new MobileLogEventArgs(this.device, message.Value, string.Empty));
            }

            return false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.isDisposed = true;
                if (this.connection != null)
                {
                    this.connection.Dispose();
                }
            }

            base.Dispose(disposing);
        }
    }
}
