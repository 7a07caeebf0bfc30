/*
 * Adds a reader for 32-bit integers stored most significant byte first: the four bytes are
 * reversed before BitConverter decodes them, so 00 00 27 0A yields 9994.
 */
using System;
using System.IO;

namespace Telerik.Windows.Controls.Map
{
    internal class EndianBinaryReader : BinaryReader
    {
        public EndianBinaryReader(Stream stream)
            : base(stream)
        {
        }

        public int ReadBigEndianInt32()
        {
            byte[] bytes = ReadBytes(4);
            byte tmp = bytes[0];
            bytes[0] = bytes[3];
            bytes[3] = tmp;
            tmp = bytes[1];
            bytes[1] = bytes[2];
            bytes[2] = tmp;

            return BitConverter.ToInt32(bytes, 0);
        }
    }
}
