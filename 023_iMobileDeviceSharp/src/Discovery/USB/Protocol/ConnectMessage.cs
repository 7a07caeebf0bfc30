using CE.iPhone.PList;
using iMobileDeviceSharp.Discovery.USB.Helpers;

namespace iMobileDeviceSharp.Discovery.USB.Protocol
{
    /// <summary>
    /// Asks usbmux to turn the connection into a stream to a TCP port of a device.
    /// </summary>
    internal class ConnectMessage
    {
        public int DeviceId { get; set; }

        /// <summary>
        /// The port in network byte order.
        /// </summary>
        public short PortNumber { get; set; }

        internal PListDict ToDictionary()
        {
            var dictionary = PListHelper.BuildMessageTemplate(MessageType.Connect);
            dictionary.Add("DeviceID", new PListInteger(this.DeviceId));
            dictionary.Add("PortNumber", new PListInteger((ushort)this.PortNumber));
            return dictionary;
        }
    }
}
