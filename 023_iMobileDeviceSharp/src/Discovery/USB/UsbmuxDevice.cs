/*
 * Represents a device reported by usbmux, filled from its property dictionary. ConnectAsync opens
 * a fresh usbmux connection and asks it to connect to a port on this device. When the reply is a
 * success result, it returns that connection for the caller's use.
 */
using CE.iPhone.PList;
using iMobileDeviceSharp.Discovery.USB.Helpers;
using iMobileDeviceSharp.Discovery.USB.Protocol;
using iMobileDeviceSharp.Transport;
using System;
using System.Net;
using System.Threading.Tasks;

namespace iMobileDeviceSharp.Discovery.USB
{
    public sealed class UsbmuxDevice : IDevice
    {
        public long DeviceId { get; private set; }

        public string ConnectionType { get; private set; }

        public long LocationId { get; private set; }

        public string SerialNumber { get; private set; }

        public long ProductId { get; private set; }

        public bool IsConnected { get; internal set; }

        internal UsbmuxDevice(PListDict properties)
        {
            this.DeviceId = properties.GetValue<long>("DeviceID");
            this.ConnectionType = properties.GetValue<string>("ConnectionType");
            this.LocationId = properties.GetValue<long>("LocationID");
            this.SerialNumber = properties.GetValue<string>("SerialNumber");
            this.ProductId = properties.GetValue<long>("ProductID");
        }

        public async Task<IStreamConnection> ConnectAsync(ushort port)
        {
            using (var communicator = new Communicator())
            {
                // ConfigureAwait(false) lets each continuation resume on a thread-pool thread
                // instead of the caller's context.
                await communicator.ConnectAsync().ConfigureAwait(false);

                // The port is sent in network byte order: 62078 (0xF27E) is cast to short and
                // byte-swapped on a little-endian host.
                var message = new ConnectMessage
                {
                    DeviceId = (int)this.DeviceId,
                    PortNumber = IPAddress.HostToNetworkOrder((short)port)
                };

                await communicator.SendMessageAsync(message).ConfigureAwait(false);

                var response = await communicator.ReceiveMessageAsync().ConfigureAwait(false);
                // Any reply other than a Result message with Number 0 throws.
                if (IsResponseOk(response.Dictionary) == false)
                {
                    throw new Exception("Unable to connect to the specified device.");
                }

                return communicator.GetConnection();
            }
        }

        private static bool IsResponseOk(PListDict response)
        {
            // Both entries must match, and Number is compared as a long.
            return response.ContainsKey("MessageType", MessageType.Result.ToString()) && response.ContainsKey("Number", 0L);
        }
    }
}
