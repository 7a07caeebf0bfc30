/*
 * Models the fixed 16-byte frame header as four unsigned 32-bit fields (total length, version,
 * message type and tag) and converts it to and from bytes.
 */
using System.IO;

namespace iMobileDeviceSharp.Discovery.USB.Protocol
{
    internal class Header
    {
        public const uint ByteLength = 16;

        public uint Length { get; set; }

        public uint Version { get; set; }

        public MessageType MessageType { get; set; }

        public uint Tag { get; set; }

        /// <summary>
        /// Lets TryDeserialize build an instance field by field without a payload length.
        /// </summary>
        private Header() { }

        public Header(uint payloadLength)
        {
            // Length counts the header itself plus the payload.
            this.Length = ByteLength + payloadLength;
        }

        public byte[] Serialize()
        {
            using (var buffer = new MemoryStream())
            using (var writer = new BinaryWriter(buffer))
            {
                // The field order Length, Version, MessageType, Tag must match the order
                // TryDeserialize reads; BitConverter uses machine byte order.
                writer.Write(System.BitConverter.GetBytes(this.Length));
                writer.Write(System.BitConverter.GetBytes(this.Version));
                writer.Write(System.BitConverter.GetBytes((uint)this.MessageType));
                writer.Write(System.BitConverter.GetBytes(this.Tag));
                writer.Flush();

                return buffer.ToArray();
            }
        }

        /// <summary>
        /// Reads the four fields little-endian in serialization order; any exception, such as a
        /// stream shorter than 16 bytes, returns false with header left null.
        /// </summary>
        public static bool TryDeserialize(BinaryReader reader, out Header header)
        {
            header = null;

            try
            {
                var h = new Header
                {
                    Length =       reader.ReadUInt32(),
                    Version =      reader.ReadUInt32(),
                    MessageType = (MessageType)reader.ReadUInt32(),
                    Tag =          reader.ReadUInt32(),
                };

                header = h;

                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
