/*
 * Adapts a connected Socket to IStreamConnection by passing sends and receives straight to the
 * socket's task-based methods. Dispose closes the socket and then raises Closed.
 */
using System;
using System.Threading.Tasks;
using System.Net.Sockets;
using System.IO;
using System.Net.Security;

namespace iMobileDeviceSharp.Transport
{
    public sealed class SocketConnection : IStreamConnection
    {
        readonly Socket socket;

        public event EventHandler Closed;

        public bool IsConnected { get { return socket.Connected; } }

        public SocketConnection(Socket socket)
        {
            this.socket = socket;
        }

        public Task SendAsync(byte[] buffer, int offset, int count)
        {
            return socket.SendAsync(buffer, offset, count, SocketFlags.None);
        }

        public Task<int> ReceiveAsync(byte[] buffer, int offset, int count) {
            return socket.ReceiveAsync(buffer, offset, count, SocketFlags.None);
        }

        public Stream GetStream()
        {
            // With ownsSocket set to false, disposing the returned stream leaves the socket open;
            // only Dispose here closes it.
            return new NetworkStream(socket, false);
        }

        public void Dispose() {
            socket.Dispose();
            // Closed is raised on every Dispose call, including repeated ones, because nothing
            // records that it has already fired.
            RaiseClosed();
        }

        private void RaiseClosed()
        {
            var handler = Closed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
