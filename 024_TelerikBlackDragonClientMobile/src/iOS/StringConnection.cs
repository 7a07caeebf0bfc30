/*
 * Sends and receives UTF-8 text packets over a stream connection. Each receive reads at most one
 * buffer's worth of bytes into a single buffer that is reused, then decodes only the bytes
 * actually read. Each send encodes the whole string and writes all of its bytes.
 */
using System;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Core;
using iMobileDeviceSharp.Transport;

namespace Telerik.BlackDragon.Client.Mobile.iOS
{
    internal class StringConnection : PacketConnectionBase<string>
    {
        private readonly byte[] buffer;

        public StringConnection(IStreamConnection streamConnection, int bufferSize)
            : base(streamConnection)
        {
            this.buffer = new byte[bufferSize];
        }

        protected override Task<string> ReceiveCoreAsync()
        {
            var receiveTask = this.StreamConnection.ReceiveAsync(this.buffer, 0, this.buffer.Length);

            var continuationTask = receiveTask.ContinueOnDefaultSchedulerWith(t =>
                {
                    // A read of zero bytes yields null rather than an empty string, so callers can
                    // tell "nothing received" apart from text.
                    if (t.Result > 0)
                    {
                        return System.Text.Encoding.UTF8.GetString(this.buffer, 0, t.Result);
                    }
                    return null;
                });
            return continuationTask;
        }

        protected override async Task SendCoreAsync(string packet)
        {
            // Null or empty packets are skipped without touching the stream, since there are no
            // bytes to write.
            if (!string.IsNullOrEmpty(packet))
            {
                var content = System.Text.Encoding.UTF8.GetBytes(packet);
                await this.StreamConnection.SendAsync(content, 0, content.Length);
            }
        }
    }
}
