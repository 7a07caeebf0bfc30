/*
 * Extension helpers over IFileContents that turn contents into a string or byte array, copy them
 * to a file or stream, or guess whether they are text. Every helper opens its own stream through
 * OpenRead and disposes it before returning.
 */
using System.IO;
using System.Linq;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client
{
    public static class FileContentsExtensions
    {
        private const int BytesToRead = 1024;

        public static string AsString(this IFileContents contents)
        {
            // Disposing the reader also disposes the source stream; the reader picks the encoding
            // from a byte-order mark when present.
            using (var reader = new StreamReader(contents.OpenRead()))
            {
                return reader.ReadToEnd();
            }
        }

        public static byte[] ToByteArray(this IFileContents contents)
        {
            using (var original = contents.OpenRead())
            {
                using (var result = original.ToMemoryStream())
                {
                    return result.ToArray();
                }
            }
        }

        public static void SaveToFile(this IFileContents contents, string path)
        {
            // For a bare file name such as "report.txt" this is an empty string, so no directory
            // is created and the file lands relative to the current directory.
            var dir = Path.GetDirectoryName(path);
            EnsureDirectoryExists(dir);

            using (var source = contents.OpenRead())
            using (var destination = File.Create(path))
            {
                source.CopyTo(destination);
            }
        }

        /// <summary>
        /// The destination is neither rewound nor disposed; the caller owns it and the copy writes
        /// from its current position.
        /// </summary>
        public static void SaveToStream(this IFileContents contents, Stream destination)
        {
            using (var source = contents.OpenRead())
            {
                source.CopyTo(destination);
            }
        }

        private static void EnsureDirectoryExists(string dir)
        {
            if (string.IsNullOrEmpty(dir) || Directory.Exists(dir))
            {
                return;
            }

            Directory.CreateDirectory(dir);
        }

        public static bool IsTextFile(this IFileContents fileContents)
        {
            var bytes = new byte[BytesToRead];
            using (var stream = fileContents.OpenRead())
            {
                // A single Read may return fewer than 1024 bytes, and only the bytes actually read
                // are checked.
                var bytesRead = stream.Read(bytes, 0, BytesToRead);

                // Any zero byte marks the contents as binary; an empty file counts as text, and
                // UTF-16 text such as "A" (0x41 0x00) counts as binary.
                return !bytes.Take(bytesRead).Contains((byte)0);
            }
        }
    }
}
