/*
 * Adapts Socket's Begin/End methods to Tasks through TaskFactory.FromAsync. The short overloads
 * cover the whole buffer with no flags. TaskExtensions.IgnoreExceptions observes a faulted task's
 * exception so it is not left unobserved.
 */
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.ComponentModel;

namespace System.Net.Sockets
{
    public static class SocketExtensions
    {
        /// <summary>
        /// Shared by every wrapper instead of Task.Factory, whose scheduler follows
        /// TaskScheduler.Current; this factory is bound to the thread-pool scheduler.
        /// </summary>
        internal static readonly TaskFactory DefaultTaskFactory = new TaskFactory(TaskScheduler.Default);

        public static Task<Socket> AcceptAsync(this Socket socket)
        {
            // FromAsync supplies the callback and state; the socket is passed as the state object
            // and captured by the lambda for the Begin call.
            return DefaultTaskFactory.FromAsync<Socket>((callback, stateObject) => socket.BeginAccept(callback, stateObject), socket.EndAccept, socket);
        }

        public static Task ConnectAsync(this Socket socket, EndPoint endPoint)
        {
            return DefaultTaskFactory.FromAsync((callback, stateObject) => socket.BeginConnect(endPoint, callback, stateObject), socket.EndConnect, socket);
        }

        public static Task<int> SendAsync(this Socket socket, byte[] buffer, int offset, int size, SocketFlags flags)
        {
            // The result is the byte count EndSend reports, which can be less than size, so
            // callers needing a full write must loop.
            return DefaultTaskFactory.FromAsync<int>((callback, stateObject) => socket.BeginSend(buffer, offset, size, flags, callback, stateObject), socket.EndSend, socket);
        }

        public static Task<int> SendAsync(this Socket socket, byte[] buffer)
        {
            // The whole buffer is sent from offset 0; a null buffer throws on buffer.Length before
            // any I/O starts.
            return SendAsync(socket, buffer, 0, buffer.Length, SocketFlags.None);
        }

        public static Task<int> ReceiveAsync(this Socket socket, byte[] buffer, int offset, int size, SocketFlags flags)
        {
            // The result is the number of bytes read into buffer from offset; 0 means the remote
            // side shut down its sending.
            return DefaultTaskFactory.FromAsync<int>((callback, stateObject) => socket.BeginReceive(buffer, offset, size, flags, callback, stateObject), socket.EndReceive, socket);
        }

        public static Task<int> ReceiveAsync(this Socket socket, byte[] buffer)
        {
            return ReceiveAsync(socket, buffer, 0, buffer.Length, SocketFlags.None);
        }
    }
}

[EditorBrowsable(EditorBrowsableState.Never)]
internal static class TaskExtensions
{
    internal static void IgnoreExceptions(this Task task)
    {
#pragma warning disable 4014
        // Reading t.Exception marks the fault as observed. OnlyOnFaulted keeps the continuation
        // from running on success or cancellation, and the continuation task itself is discarded.
        task.ContinueWith(t => { var ignored = t.Exception; }, TaskContinuationOptions.OnlyOnFaulted);
#pragma warning restore 4014
    }
}
