namespace Telerik.BlackDragon.Client.Mobile.iOS.Inspector
{
    using System;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using iMobileDeviceSharp.Transport;
    using Telerik.BlackDragon.Client.Mobile.WebInspector;

    /// <summary>
    /// The debugger connection to a NativeScript app's runtime on the device. Each message is its
    /// length in bytes (four bytes, most significant first) followed by the UTF-16 text.
    /// </summary>
    internal class NativeScriptConnection : IConnection
    {
        private static readonly Encoding encoding = Encoding.Unicode;

        private readonly IStreamConnection stream;
        private int disposed;

        public NativeScriptConnection(IStreamConnection stream)
        {
            this.stream = stream;
            this.stream.Closed += this.OnStreamClosed;
            // The receive loop is not awaited; a failure in it is reported through Faulted.
            Task.Run(this.ReceiveAsync);
        }

        public event EventHandler Closed;

        public event EventHandler<EventArgs<Exception>> Faulted;

        public event EventHandler<EventArgs<string>> MessageReceived;

        public Task SendAsync(string message)
        {
            var text = encoding.GetBytes(message);
            var packet = new byte[4 + text.Length];
            WriteLength(packet, text.Length);
            text.CopyTo(packet, 4);
            return this.stream.SendAsync(packet, 0, packet.Length);
        }

        /// <summary>
        /// Closed is raised once, however often this is called.
        /// </summary>
        public void Dispose()
        {
            if (Interlocked.Exchange(ref this.disposed, 1) == 0)
            {
                this.stream.Closed -= this.OnStreamClosed;
                this.stream.Dispose();
                this.Closed?.Invoke(this, EventArgs.Empty);
            }
        }

        private static void WriteLength(byte[] packet, int length)
        {
            packet[0] = (byte)(length >> 24);
            packet[1] = (byte)(length >> 16);
            packet[2] = (byte)(length >> 8);
            packet[3] = (byte)length;
        }

        private async Task ReceiveAsync()
        {
            try
            {
                var header = new byte[4];
                while (this.disposed == 0 && await this.stream.ReceiveAsync(header, header.Length) == header.Length)
                {
                    int length = (header[0] << 24) | (header[1] << 16) | (header[2] << 8) | header[3];
                    var text = new byte[length];
                    if (await this.stream.ReceiveAsync(text, length) < length)
                    {
                        break;
                    }

                    this.MessageReceived?.Invoke(this, new EventArgs<string>(encoding.GetString(text)));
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

        private void OnStreamClosed(object sender, EventArgs e)
        {
            this.Dispose();
        }
    }
}
