/*
 * Extracts every file entry of an archive into a target folder and refuses any entry whose
 * resolved path falls outside that folder.
 */
using System;
using System.IO;
using SharpCompress.Archives;
using SharpCompress.Common;

namespace Telerik.BlackDragon.Client.Mobile.Android
{
    public static class ArchiveExtensions
    {
        public static void ExtractAllEntriesTo(this IArchive archive, string path)
        {
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path);
            // The trailing separator stops the prefix check from accepting a sibling such as /out2
            // when the target is /out. An empty path means the current folder.
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                basePath += Path.DirectorySeparatorChar;
            }

            foreach (var entry in archive.Entries)
            {
                // Directory entries are skipped. Folders are created from each file's own path,
                // and existing files are overwritten.
                if (!entry.IsDirectory)
                {
                    var destination = Path.GetFullPath(Path.Combine(basePath, entry.Key));
                    if (!destination.StartsWith(basePath, StringComparison.Ordinal))
                    {
                        throw new IOException(string.Format("Archive entry '{0}' is outside of the target directory.", entry.Key));
                    }

                    var destinationDirectory = Path.GetDirectoryName(destination);
                    if (!string.IsNullOrEmpty(destinationDirectory))
                    {
                        Directory.CreateDirectory(destinationDirectory);
                    }

                    entry.WriteToFile(destination, new ExtractionOptions { Overwrite = true });
                }
            }
        }
    }
}
