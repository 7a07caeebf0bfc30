/*
 * Computes hashes as lowercase hex strings: SHA-512 of a stream or of a file on disk, and a 32-bit
 * MurmurHash3 of a text. The SHA-512 helpers share ToHex. The Murmur hash walks the UTF-8 bytes in
 * 4-byte little-endian blocks, folds in the one to three leftover bytes, then mixes in the length.
 */
namespace Telerik.BlackDragon.Common
{
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// Hashes that stand for file contents and texts, as lowercase hex.
    /// </summary>
    public static class HashHelper
    {
        public static string ComputeSHA512Hash(Stream stream)
        {
            using (var sha512 = SHA512.Create())
            {
                // Hashes from the stream's current position to its end; the 64-byte digest becomes
                // 128 hex characters.
                return ToHex(sha512.ComputeHash(stream));
            }
        }

        /// <summary>
        /// The hash the server keeps for an uploaded file: the SHA-512 of its contents.
        /// </summary>
        public static string ComputeFileUploadHash(string filePath)
        {
            using (var stream = File.OpenRead(filePath))
            {
                return ComputeSHA512Hash(stream);
            }
        }

        /// <summary>
        /// The 32-bit MurmurHash3 (seed 0) of the text's UTF-8 bytes: a quick check whether two texts differ.
        /// </summary>
        public static string ComputeMurmurHash(string text)
        {
            const uint C1 = 0xcc9e2d51;
            const uint C2 = 0x1b873593;
            // A null text hashes like an empty one: zero bytes means no blocks and no tail, and a
            // hash of 0 stays 0 through the final mixing, giving "00000000".
            var data = Encoding.UTF8.GetBytes(text ?? string.Empty);
            uint hash = 0;
            var blocks = data.Length / 4;
            for (var i = 0; i < blocks; i++)
            {
                // Bytes are assembled little-endian: 0x61 0x62 0x63 0x64 give k = 0x64636261
                // whatever the CPU's byte order.
                var k = (uint)(data[i * 4] | data[(i * 4) + 1] << 8 | data[(i * 4) + 2] << 16 | data[(i * 4) + 3] << 24);
                // These multiplications rely on uint wrap-around, modulo 2^32.
                k = RotateLeft(k * C1, 15) * C2;
                hash = (RotateLeft(hash ^ k, 13) * 5) + 0xe6546b64;
            }

            uint tail = 0;
            // Length & 3 is the count of leftover bytes. For "abc", blocks is 0 and case 3 falls
            // through to 2 and 1, packing all three bytes into tail before a single mix.
            switch (data.Length & 3)
            {
                case 3:
                    tail ^= (uint)data[(blocks * 4) + 2] << 16;
                    goto case 2;
                case 2:
                    tail ^= (uint)data[(blocks * 4) + 1] << 8;
                    goto case 1;
                case 1:
                    tail ^= data[blocks * 4];
                    hash ^= RotateLeft(tail * C1, 15) * C2;
                    break;
            }

            hash ^= (uint)data.Length;
            hash ^= hash >> 16;
            hash *= 0x85ebca6b;
            hash ^= hash >> 13;
            hash *= 0xc2b2ae35;
            hash ^= hash >> 16;
            // "x8" pads to eight digits, so a hash of 0x1F prints "0000001f".
            return hash.ToString("x8");
        }

        private static uint RotateLeft(uint value, int count)
        {
            // Called only with 15 and 13.
            return (value << count) | (value >> (32 - count));
        }

        private static string ToHex(byte[] bytes)
        {
            // Each byte becomes two lowercase digits, so 0x0A gives "0a".
            return string.Concat(bytes.Select(b => b.ToString("x2")));
        }
    }
}
