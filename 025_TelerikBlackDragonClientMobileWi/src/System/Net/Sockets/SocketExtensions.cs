using System.Threading.Tasks;

namespace System.Net.Sockets
{
    /// <summary>
    /// Extension methods in the System.Net.Sockets namespace that wrap the Begin/End socket pairs
    /// as tasks, so callers can await accept, connect, send and receive.
    /// </summary>
    public static class SocketExtensions
    {
        /// <summary>
        /// Continuations run on the thread pool rather than on whatever scheduler is current, so a
        /// UI synchronization context is never captured.
        /// </summary>
        internal static readonly TaskFactory DefaultTaskFactory = new TaskFactory(TaskScheduler.Default);

        /// <summary>
        /// Accepts an incoming connection on the specified socket.
        /// </summary>
        /// <param name="socket">Socket.</param>
        /// <returns>The task.</returns>
        public static Task<Socket> AcceptAsync(this Socket socket)
        {
            // The socket is passed as the async state object; the task completes when EndAccept
            // runs and faults with any exception it throws.
            return DefaultTaskFactory.FromAsync<Socket>(
                (callback, state) => socket.BeginAccept(callback, state),
                socket.EndAccept,
                socket);
        }

        /// <summary>
        /// Connects the specified socket to endPoint.
        /// </summary>
        /// <param name="socket">Socket.</param>
        /// <param name="endPoint">End point.</param>
        /// <returns>The task.</returns>
        public static Task ConnectAsync(this Socket socket, EndPoint endPoint)
        {
            return DefaultTaskFactory.FromAsync(
                (callback, state) => socket.BeginConnect(endPoint, callback, state),
                socket.EndConnect,
                socket);
        }

        /// <summary>
        /// Sends the specified socket, buffer, offset and size.
        /// </summary>
        /// <param name="socket">Socket.</param>
        /// <param name="buffer">Buffer.</param>
        /// <param name="offset">Offset.</param>
        /// <param name="size">Size.</param>
        /// <param name="flags">Flags.</param>
        /// <returns>The task.</returns>
        public static Task<int> SendAsync(this Socket socket, byte[] buffer, int offset, int size, SocketFlags flags)
        {
            // The result is the number of bytes actually sent, which may be fewer than size;
            // callers needing the whole buffer sent must loop.
            return DefaultTaskFactory.FromAsync<int>(
                (callback, state) => socket.BeginSend(buffer, offset, size, flags, callback, state),
                socket.EndSend,
                socket);
        }

        /// <summary>
        /// Sends the specified socket and buffer.
        /// </summary>
        /// <param name="socket">Socket.</param>
        /// <param name="buffer">Buffer.</param>
        /// <returns>The task.</returns>
        public static Task<int> SendAsync(this Socket socket, byte[] buffer)
        {
            // Sends the whole buffer; a null buffer throws NullReferenceException here before any
            // socket call.
            return SendAsync(socket, buffer, 0, buffer.Length, SocketFlags.None);
        }

        /// <summary>
        /// Receives the specified socket, buffer, offset and size.
        /// </summary>
        /// <param name="socket">Socket.</param>
        /// <param name="buffer">Buffer.</param>
        /// <param name="offset">Offset.</param>
        /// <param name="size">Size.</param>
        /// <param name="flags">Flags.</param>
        /// <returns>The task.</returns>
        public static Task<int> ReceiveAsync(this Socket socket, byte[] buffer, int offset, int size, SocketFlags flags)
        {
            // A result of zero means the remote side closed the connection; otherwise it is the
            // byte count read into buffer from offset on.
            return DefaultTaskFactory.FromAsync<int>(
                (callback, state) => socket.BeginReceive(buffer, offset, size, flags, callback, state),
                socket.EndReceive,
                socket);
        }

        /// <summary>
        /// Receives the specified socket and buffer.
        /// </summary>
        /// <param name="socket">Socket.</param>
        /// <param name="buffer">Buffer.</param>
        /// <returns>The task.</returns>
        public static Task<int> ReceiveAsync(this Socket socket, byte[] buffer)
        {
            // Reads into the whole buffer from index zero.
            return ReceiveAsync(socket, buffer, 0, buffer.Length, SocketFlags.None);
        }
    }
}
