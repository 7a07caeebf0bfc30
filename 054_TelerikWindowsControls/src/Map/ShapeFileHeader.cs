/*
 * Validates the fixed header of an ESRI shape file and extracts its length and shape type. The
 * file code is read big-endian and must be 9994. The version is read little-endian and must be
 * 1000. Either mismatch throws NotSupportedException.
 */
using System.IO;

namespace Telerik.Windows.Controls.Map
{
    internal class ShapeFileHeader
    {
        internal const string InvalidFormat = "The shape file is invalid or has unsupported format.";
        private const int ExpectedFileCode = 9994;
        private const int ExpectedFileVersion = 1000;

        internal ShapeFileHeader(EndianBinaryReader reader)
        {
            int fileCode = reader.ReadBigEndianInt32();
            ShapeFileHeader.VerifyFileCodeIsValid(fileCode);

            // An absolute seek, so the file code above must be read from the stream's beginning
            // and the stream must be seekable. The length value sits at byte 24.
            reader.BaseStream.Seek(24, SeekOrigin.Begin);
            // Doubles the stored value, so a stored 50 yields a Length of 100.
            this.Length = (long)reader.ReadBigEndianInt32() << 1;

            int version = reader.ReadInt32();
            ShapeFileHeader.VerifyVersionIsValid(version);

            this.ShapeType = ShapeFileReader.GetShapeType(reader.ReadInt32());
        }

        internal long Length { get; set; }

        internal ESRIShapeType ShapeType { get; set; }

        private static void VerifyVersionIsValid(int version)
        {
            if (version != ExpectedFileVersion)
            {
                throw new System.NotSupportedException(InvalidFormat);
            }
        }

        private static void VerifyFileCodeIsValid(int fileCode)
        {
            if (fileCode != ExpectedFileCode)
            {
                throw new System.NotSupportedException(InvalidFormat);
            }
        }
    }
}
