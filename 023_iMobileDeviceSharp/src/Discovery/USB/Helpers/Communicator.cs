/*
 * Opens a stream socket to the usbmuxd daemon and exchanges framed messages over it. On Windows it
 * uses TCP on loopback port 27015, and elsewhere a Unix-domain socket. Every frame is a 16-byte
 * Header followed by a payload. SendAsync writes the header and then the payload, and its plist
 * overload first serializes a dictionary as XML. ReceiveAsync reads exactly one header, then
 * exactly the payload length that header announces. ConnectAsync must complete before any send or
 * receive.
 */
using CE.iPhone.PList;
using iMobileDeviceSharp.Discovery.USB.Protocol;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace iMobileDeviceSharp.Discovery.USB.Helpers
{
    internal sealed partial class Communicator : IDisposable
    {
        internal Socket Socket { get; private set; }

        /// <summary>
        /// The address family picked here decides the endpoint later, since ConnectAsync branches
        /// on the socket's family rather than checking the OS again.
        /// </summary>
        public Communicator()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                this.Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            }
            else
            {
                this.Socket = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.IP);
            }
        }

        public void Dispose()
        {
            // After GetConnection the socket belongs to the returned connection.
            this.Socket?.Dispose();
        }

        public Task ConnectAsync()
        {
            if (this.Socket.AddressFamily == AddressFamily.InterNetwork)
            {
                return SocketExtensions.ConnectAsync(this.Socket, new IPEndPoint(IPAddress.Loopback, 27015));
            }
            else
            {
                // As libusbmuxd, USBMUXD_SOCKET_ADDRESS of the form UNIX:<path> names another socket.
                var address = Environment.GetEnvironmentVariable("USBMUXD_SOCKET_ADDRESS");
                // The first five characters are dropped, so "UNIX:/tmp/mux" yields "/tmp/mux"; an
                // unset variable or any other form falls back to the default path.
                var path = address != null && address.StartsWith("UNIX:") ? address.Substring(5) : "/var/run/usbmuxd";
                return SocketExtensions.ConnectAsync(this.Socket, new Mono.Unix.UnixEndPoint(path));
            }
        }

        public async Task SendAsync(MessageType messageType, byte[] data, uint tag = 0)
        {
            // Length counts header plus payload, so a 100-byte payload is announced as 116.
            var header = new Header((uint)data.Length) { MessageType = messageType, Tag = tag };

            // The header has to precede the payload because the receiver reads the fixed 16 bytes
            // first to learn how much more to read.
            await this.Socket.SendAsync(header.Serialize()).ConfigureAwait(continueOnCapturedContext: false);
            await this.Socket.SendAsync(data).ConfigureAwait(continueOnCapturedContext: false);
        }

        public Task SendAsync(PListDict dictionary, uint tag = 0)
        {
            using (var buffer = new MemoryStream())
            {
                var root = new PListRoot() { Root = dictionary };
                root.Save(buffer, CE.iPhone.PList.PListFormat.Xml);

                // ToArray copies the bytes out before the using block disposes the buffer, so
                // returning the task from inside it is fine.
                return this.SendAsync(MessageType.PList, buffer.ToArray(), tag);
            }
        }

        public async Task<Message> ReceiveAsync()
        {
            byte[] headerPayload = new byte[Header.ByteLength];

            await this.ReceiveExactlyAsync(headerPayload).ConfigureAwait(continueOnCapturedContext: false);

            Header header;

            using (var headerStream = new MemoryStream(headerPayload))
            using (var reader = new BinaryReader(headerStream))
            {
                // The header buffer holds exactly 16 bytes, which the four 32-bit reads consume.
                Header.TryDeserialize(reader, out header);
            }

            // With a Length of 116 this leaves 100 payload bytes to read; a header-only frame of
            // Length 16 gives an empty payload.
            var messageLength = header.Length - Header.ByteLength;
            byte[] messagePayload = new byte[messageLength];

            await this.ReceiveExactlyAsync(messagePayload).ConfigureAwait(continueOnCapturedContext: false);

            return new Message(header.MessageType, messagePayload);
        }

        private async Task ReceiveExactlyAsync(byte[] buffer)
        {
            int offset = 0;
            // A single receive may return fewer bytes than requested, so the offset advances until
            // the buffer is full; an empty buffer returns at once.
            while (offset < buffer.Length)
            {
                int received = await this.Socket.ReceiveAsync(new ArraySegment<byte>(buffer, offset, buffer.Length - offset), SocketFlags.None).ConfigureAwait(continueOnCapturedContext: false);
                if (received == 0)
                {
                    // Zero bytes means the peer closed the connection before the buffer was
                    // filled.
                    throw new EndOfStreamException();
                }

                offset += received;
            }
        }

        internal class Message
        {
            internal MessageType Type { get; private set; }

            internal byte[] Data { get; private set; }

            /// <summary>
            /// The payload is parsed again on every access, and the result is null when the plist
            /// root is not a dictionary.
            /// </summary>
            internal PListDict Dictionary => PListHelper.DeserializeDictionary(this.Data);

            internal Message(MessageType type, byte[] data)
            {
                this.Type = type;
                this.Data = data;
            }
        }
    }
}
