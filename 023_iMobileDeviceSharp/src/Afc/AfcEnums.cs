/*
 * Defines AFC operation and status codes as long values so they match the 64-bit header fields,
 * plus a file-kind enum. AfcBufferExtensions adds small helpers for copying and comparing byte
 * arrays and for reading NUL-terminated UTF-8 strings from a BinaryReader.
 */
namespace iMobileDeviceSharp.Afc
{
    /// <summary>
    /// AFC operation codes, sent as 64-bit values in the packet header.
    /// </summary>
    internal enum AfcPacketType : long
    {
        Status = 1,
        Data = 2,
        ReadDirectory = 3,
        RemovePath = 8,
        MakeDirectory = 9,
        GetFileInfo = 10,
        FileOpen = 13,
        FileRead = 15,
        FileWrite = 16,
        FileSeek = 17,
        FileTell = 18,
        FileClose = 20,
        SetFileSize = 21,
        Rename = 24,
        FileRefWrite = 16
    }

    /// <summary>
    /// Status codes carried by AFC Status replies.
    /// </summary>
    public enum AfcErrorCode : long
    {
        Success = 0,
        UnknownError = 1,
        OpHeaderInvalid = 2,
        NoResources = 3,
        ReadError = 4,
        WriteError = 5,
        UnknownPacketType = 6,
        InvalidArg = 7,
        ObjectNotFound = 8,
        ObjectIsDir = 9,
        PermDenied = 10,
        ServiceNotConnected = 11,
        OpTimeout = 12,
        TooMuchData = 13,
        EndOfData = 14,
        OpNotSupported = 15,
        ObjectExists = 16,
        ObjectBusy = 17,
        NoSpaceLeft = 18,
        OpWouldBlock = 19,
        IoError = 20,
        OpInterrupted = 21,
        OpInProgress = 22,
        InternalError = 23,
        MuxError = 30,
        NoMem = 31,
        NotEnoughData = 32,
        DirNotEmpty = 33,
        AfcErrDataSize = 1000,
        AfcErrMissingFileAttribute = 1001
    }

    public enum AfcFileKind
    {
        File,
        Directory,
        Symlink
    }

    internal static class AfcBufferExtensions
    {
        /// <summary>
        /// Returns a new array, so later writes to buffer do not affect it. Slice(buf, 4, 8) gives
        /// bytes 4 through 11, and BlockCopy throws when offset plus count runs past the end of
        /// buffer.
        /// </summary>
        internal static byte[] Slice(this byte[] buffer, int offset, int count)
        {
            var result = new byte[count];
            System.Buffer.BlockCopy(buffer, offset, result, 0, count);
            return result;
        }

        internal static bool BytewiseCompareApple(this byte[] left, byte[] right)
        {
            // True only when both arrays have the same length and the same bytes in the same
            // order. Passing a null array throws.
            return System.Linq.Enumerable.SequenceEqual(left, right);
        }

        /// <summary>
        /// Reads UTF-8 bytes up to a NUL (or the end of the stream); the NUL is consumed.
        /// </summary>
        internal static string ReadNullTerminatedString(this System.IO.BinaryReader reader)
        {
            var bytes = new System.Collections.Generic.List<byte>();
            // Uses Position and Length, so the underlying stream must be seekable. If the end
            // comes before any NUL, the bytes read so far are returned.
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                var b = reader.ReadByte();
                if (b == 0)
                {
                    break;
                }
                bytes.Add(b);
            }
            // A NUL as the very first byte gives an empty string.
            return System.Text.Encoding.UTF8.GetString(bytes.ToArray());
        }
    }
}
