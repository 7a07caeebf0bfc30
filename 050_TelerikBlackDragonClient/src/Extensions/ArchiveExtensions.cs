using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SharpCompress.Archives;

namespace Telerik.BlackDragon.Client.Extensions
{
    /// <summary>
    /// Finds files in an archive by their paths. Entry paths use the platform separator, relative
    /// to the archive's root.
    /// </summary>
    public static class ArchiveExtensions
    {
        /// <summary>
        /// The file with the given name nearest the archive's root, or null.
        /// </summary>
        public static IArchiveEntry GetFileEntry(this IArchive archive, string fileName)
        {
            return archive.GetFileEntries()
                .Where(entry => string.Equals(Path.GetFileName(entry.GetFilePath()), fileName, StringComparison.OrdinalIgnoreCase))
                .OrderBy(entry => entry.GetFilePath().Count(c => c == Path.DirectorySeparatorChar))
                .FirstOrDefault();
        }

        /// <summary>
        /// The files (not folders) under the directory; all files when it is null or empty.
        /// </summary>
        /// <summary>
        /// Whether the archive holds a file of that name in any of its folders.
        /// </summary>
        public static bool HasFileEntry(this IArchive archive, string fileName)
        {
            return archive.GetFileEntry(fileName) != null;
        }

        public static IEnumerable<IArchiveEntry> GetFileEntries(this IArchive archive, string directory = null)
        {
            var files = archive.Entries.Where(entry => !entry.IsDirectory);
            if (string.IsNullOrEmpty(directory))
            {
                return files;
            }

            var prefix = directory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return files.Where(entry => entry.GetFilePath().StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
        }

        public static string GetFilePath(this IArchiveEntry entry)
        {
            return entry.Key.Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar).TrimStart(Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Where the entry goes when the source directory of the archive is extracted into the
        /// target directory.
        /// </summary>
        public static string GetFilePath(this IArchiveEntry entry, string sourceDirectory, string targetDirectory)
        {
            var path = entry.GetFilePath();
            if (!string.IsNullOrEmpty(sourceDirectory))
            {
                path = path.Substring(sourceDirectory.TrimEnd(Path.DirectorySeparatorChar).Length).TrimStart(Path.DirectorySeparatorChar);
            }

            return Path.Combine(targetDirectory, path);
        }
    }
}
