using System;
using System.Threading.Tasks;

namespace iMobileDeviceSharp.WebInspectorRemote
{
    /// <summary>
    /// One inspector socket to a page, relayed over the web inspector connection: data sent here goes out
    /// through the send callback, data the page sends arrives through OnDataReceived.
    /// </summary>
    public class WebSocketProxy : IDisposable
    {
        private readonly Func<byte[], Task> onSend;
        private readonly Action onClose;
        private bool isClosed;

        public event Action<byte[]> MessageReceived;

        public event EventHandler Closed;

        public string Guid { get; private set; }

        internal WebSocketProxy(Func<byte[], Task> onSend, Action onClose)
        {
            this.onSend = onSend;
            this.onClose = onClose;
            this.Guid = System.Guid.NewGuid().ToString("D").ToUpperInvariant();
        }

        public Task SendAsync(byte[] data)
        {
            return this.onSend(data);
        }

        internal void OnDataReceived(byte[] data)
        {
            this.MessageReceived?.Invoke(data);
        }

        /// <summary>
        /// Closes the socket once: asks the inspector to close it and raises Closed.
        /// </summary>
        public void Close()
        {
            if (this.isClosed)
            {
                return;
            }
            this.isClosed = true;
            this.onClose();
            this.Closed?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            this.Close();
        }
    }
}
