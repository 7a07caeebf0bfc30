namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.DeviceLog
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading.Tasks;

    /// <summary>
    /// Object used to manage a socket connection wit the emulator log reciever socket (port 8347 on the emulated device).
    /// </summary>
    internal class LogReceiverConnection : IDisposable
    {
        /// <summary>
        /// One receive reads at most this many bytes, so a longer message arrives split across
        /// several calls.
        /// </summary>
        private const long BufferSize = 512;

        /// <summary>
        /// Socket error for a connection reset by the remote side.
        /// </summary>
        private const int ConnectionClosedErrorCode = 10054;

        private const string ConnectionSuccessfulResponse = "Connected";

        private readonly Socket socket;

        public LogReceiverConnection()
        {
            this.socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        }

        /// <summary>
        /// Connects the socket to an specific socket endpoint of the emulator and waits for a succesful response from it.
        /// </summary>
        /// <param name="endPoint">Endpoint to connect to.</param>
        /// <returns>
        /// A task to wait that returns if is possible to connect to a succesful response.
        /// In this case, the method returns a true value.
        /// If the response is not succesful or the connection is not possible, the method returns a false value.
        /// </returns>
        public async Task<bool> ConnectAsync(EndPoint endPoint)
        {
            await SocketExtensions.ConnectAsync(this.socket, endPoint);
            var response = await this.ReceiveAsync();
            // The handshake succeeds only when the first message is exactly this text.
            var isSuccessful = response.Status == WP8SocketStatus.Received && response.Value == ConnectionSuccessfulResponse;
            if (!isSuccessful)
            {
                // A socket already disposed at this point is ignored.
                ExecuteSafeObjectDisposedAction(() =>
                {
                    // Closes the socket
                    this.socket.Shutdown(SocketShutdown.Both);
                    // reuseSocket true keeps the socket usable for another ConnectAsync.
                    this.socket.Disconnect(reuseSocket: true);
                });
            }

            return isSuccessful;
        }

        /// <summary>
        /// Waits for incomming messages in the socket channel.
        /// </summary>
        /// <returns>A task to wait that returns an wrapper object that represents the message.</returns>
        public async Task<WP8SocketMessage> ReceiveAsync()
        {
            var isClosed = false;
            
            try
            {
                var buffer = new byte[BufferSize];
                var readedBytes = await this.socket.ReceiveAsync(buffer);

                return WP8SocketMessage.Parse(buffer, readedBytes);
            }
            catch (AggregateException ex)
            {
                // The awaited receive can surface a reset wrapped in an AggregateException, so
                // nested exceptions are searched too.
                isClosed = IsSocketClosedException(ex);
            }
            catch (SocketException ex)
            {
                isClosed = IsSocketClosedException(ex);
            }
            catch
            {
            }

            return WP8SocketMessage.FromSocketStatus(isClosed ? WP8SocketStatus.ConnectionClosed : WP8SocketStatus.Error);
        }

        public void Dispose()
        {
            // Dispose may run after the socket was already disposed; that case is ignored.
            ExecuteSafeObjectDisposedAction(() =>
            {
                this.socket.Shutdown(SocketShutdown.Both);
                this.socket.Dispose();
            });
        }

        private static bool IsSocketClosedException(AggregateException exception)
        {
            var flattened = exception.Flatten();
            return flattened.InnerExceptions.OfType<SocketException>().Any(IsSocketClosedException);
        }

        /// <summary>
        /// Determines if the exception is due to socket not being connected anymore.
        /// </summary>
        /// <param name="exception">The exception to check.</param>
        /// <returns><c>true</c>, if <paramref name="exception"/> is a socket closed, otherwise <c>false</c>.</returns>
        private static bool IsSocketClosedException(SocketException exception)
        {
            return exception.ErrorCode == ConnectionClosedErrorCode;
        }

        private static void ExecuteSafeObjectDisposedAction(Action action)
        {
            try
            {
                action();
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
