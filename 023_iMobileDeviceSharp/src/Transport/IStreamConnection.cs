using System;
using System.IO;
using System.Threading.Tasks;

namespace iMobileDeviceSharp.Transport
{
    /// <summary>
    /// A byte stream to a device service (a usbmux socket, optionally wrapped in SSL).
    /// </summary>
    public interface IStreamConnection : IDisposable
    {
        event EventHandler Closed;

        bool IsConnected { get; }

        Task SendAsync(byte[] buffer, int offset, int count);

        Task<int> ReceiveAsync(byte[] buffer, int offset, int count);

        Stream GetStream();
    }

    public static class StreamConnectionExtensions
    {
        /// <summary>
        /// Receives into the start of the buffer until count bytes arrived or the stream ended; returns the count read.
        /// </summary>
        public static async Task<int> ReceiveAsync(this IStreamConnection connection, byte[] buffer, int count)
        {
            var total = 0;
            while (total < count)
            {
                var read = await connection.ReceiveAsync(buffer, total, count - total).ConfigureAwait(false);
                if (read <= 0)
                {
                    break;
                }
                total += read;
            }
            return total;
        }
    }
}
