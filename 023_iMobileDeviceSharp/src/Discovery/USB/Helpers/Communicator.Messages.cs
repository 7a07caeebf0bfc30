using System.Threading.Tasks;
using iMobileDeviceSharp.Discovery.USB.Protocol;
using iMobileDeviceSharp.Transport;

namespace iMobileDeviceSharp.Discovery.USB.Helpers
{
    internal sealed partial class Communicator
    {
        public Task SendMessageAsync(ConnectMessage message)
        {
            return this.SendAsync(message.ToDictionary());
        }

        public Task<Message> ReceiveMessageAsync()
        {
            return this.ReceiveAsync();
        }

        /// <summary>
        /// Hands the socket over as a stream connection; the communicator no longer closes it.
        /// </summary>
        public IStreamConnection GetConnection()
        {
            var connection = new SocketConnection(this.Socket);
            this.Socket = null;
            return connection;
        }
    }
}
