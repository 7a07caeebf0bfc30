namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.DeviceLog
{
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Represents a WP8 Socket message
    /// </summary>
    internal class WP8SocketMessage
    {
        public WP8SocketStatus Status { get; private set; }

        public string Value { get; private set; }

        private WP8SocketMessage(WP8SocketStatus status)
        {
            this.Status = status;
        }

        private WP8SocketMessage(string message)
        {
            this.Status = WP8SocketStatus.Received;
            this.Value = message;
        }

        public static WP8SocketMessage FromSocketStatus(WP8SocketStatus status)
        {
            return new WP8SocketMessage(status);
        }

        /// <summary>
        /// Uses an array of <c>byte</c> for parsing a Unicode string using its bytes.
        /// If the <paramref name="bufferBytes"/> is null or empty, returns a <see cref="WP8SocketMessage"/> from a <see cref="WP8SocketStatus.ConnectionClosed"/>.
        /// Otherwise returns a <see cref="WP8SocketMessage"/> using the parsed content in the buffer.
        /// </summary>
        public static WP8SocketMessage Parse(byte[] bufferBytes, int readedBytes)
        {
            // The bytes are decoded as UTF-16, so an odd count leaves a trailing byte that decodes
            // to a replacement character.
            var result = System.Text.Encoding.Unicode.GetString(bufferBytes, 0, readedBytes);

            // Zero bytes read decodes to an empty string, which signals that the peer closed the
            // connection.
            if (!string.IsNullOrEmpty(result))
            {
                return new WP8SocketMessage(result);
            }

            return new WP8SocketMessage(WP8SocketStatus.ConnectionClosed);
        }
    }
}
