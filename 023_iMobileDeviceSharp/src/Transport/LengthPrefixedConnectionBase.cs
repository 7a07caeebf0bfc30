/*
 * Frames each message as a four-byte big-endian length followed by the payload. Subclasses only
 * convert between T and bytes through StoreData and RetrieveData, and this class supplies the
 * SendCoreAsync and ReceiveCoreAsync overrides of PacketConnectionBase that wrap and unwrap the
 * frames.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CE.iPhone.PList.Extensions;
using System.IO;
using System.Net;

namespace iMobileDeviceSharp.Transport
{
    public abstract class LengthPrefixedConnectionBase<T> : PacketConnectionBase<T>
    {
        protected abstract void StoreData(T data, Stream stream);

        protected abstract T RetrieveData(Stream stream);

        protected LengthPrefixedConnectionBase(IStreamConnection innerConnection)
            : base(innerConnection)
        {
        }

        protected override async Task SendCoreAsync(T data)
        {
            var memoryStream = new MemoryStream();
            StoreData(data, memoryStream);
            var buffer = memoryStream.ToArray();
            // Example: a 300-byte body gives header bytes 00 00 01 2C, because the length is put
            // into network order before BitConverter writes it.
            var header = GetPayloadLengthAsByteArray(buffer.Length);
            // Header and body are copied into one array so they go out in a single SendAsync call.
            var payload = new byte[header.Length + buffer.Length];
            Buffer.BlockCopy(header, 0, payload, 0, header.Length);
            Buffer.BlockCopy(buffer, 0, payload, header.Length, buffer.Length);
            await StreamConnection.SendAsync(payload, 0, payload.Length).ConfigureAwait(false);
        }

        protected override async Task<T> ReceiveCoreAsync()
        {
            var buffer = new byte[4];
            // ReceiveFullyAsync is used because a single receive may return fewer bytes than
            // asked.
            var bytesRead = await ReceiveFullyAsync(buffer).ConfigureAwait(false);
            var payloadLength = GetPayloadLengthAsByteArray(buffer);
            var payload = new byte[payloadLength];
            bytesRead = await ReceiveFullyAsync(payload).ConfigureAwait(false);

            return RetrieveData(new MemoryStream(payload));
        }

        /// <summary>
        /// Keeps reading into the rest of the buffer until it is full or a receive returns zero or
        /// less, which means the stream has ended; in that case the count returned is below
        /// buffer.Length.
        /// </summary>
        private async Task<int> ReceiveFullyAsync(byte[] buffer)
        {
            var totalRead = 0;
            while (totalRead < buffer.Length)
            {
                var read = await StreamConnection.ReceiveAsync(buffer, totalRead, buffer.Length - totalRead).ConfigureAwait(false);
                if (read <= 0)
                {
                    break;
                }
                totalRead += read;
            }
            return totalRead;
        }

        private static int GetPayloadLengthAsByteArray(byte[] header)
        {
            // The four bytes are read in host order and then swapped from network order, so 00 00
            // 01 2C yields 300 on a little-endian machine as well.
            return IPAddress.NetworkToHostOrder(BitConverter.ToInt32(header, 0));
        }

        private static byte[] GetPayloadLengthAsByteArray(int payloadLength)
        {
            return BitConverter.GetBytes(IPAddress.HostToNetworkOrder(payloadLength));
        }
    }
}
