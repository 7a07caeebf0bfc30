/*
 * Wraps a stream connection for the GDB remote protocol. It can send the single '+'
 * acknowledgement byte and passes Dispose on to the inner connection.
 */
using iMobileDeviceSharp.Transport;
using System.Threading.Tasks;

namespace iMobileDeviceSharp.Debugging
{
    internal class GdbConnection
    {
        private readonly IStreamConnection innerConnection;

        internal GdbConnection(IStreamConnection innerConnection)
        {
            this.innerConnection = innerConnection;
        }

        public Task AcknowledgeAsync()
        {
            return this.innerConnection.SendAsync(new byte[] { (byte)'+' }, 0, 1);
        }

        public void Dispose()
        {
            this.innerConnection.Dispose();
        }

        private static char ComputeChecksum(string payload)
        {
            int sum = 0;
            foreach (var ch in payload)
            {
                sum += ch;
            }

            // The checksum is the sum of the characters modulo 256, so "OK" gives 79 + 75 = 154,
            // which is 0x9A.
            return (char)(sum & 0xff);
        }
    }
}
