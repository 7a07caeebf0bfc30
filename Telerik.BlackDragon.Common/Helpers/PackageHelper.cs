namespace Telerik.BlackDragon.Common.Helpers
{
    using System.IO;
    using System.IO.Compression;

    /// <summary>
    /// Unpacks the zip packages that ship inside the client (browser subprocess, locales, dev tools).
    /// </summary>
    public static class PackageHelper
    {
        /// <summary>
        /// Writes every entry of the zip at <paramref name="packagePath"/> under
        /// <paramref name="extractionDirectory"/>, replacing files that are already there.
        /// </summary>
        public static void ExtractPackage(string packagePath, string extractionDirectory, IFileSystemHelper fileSystemHelper)
        {
            using (var package = fileSystemHelper.OpenFile(packagePath))
            using (var archive = new ZipArchive(package, ZipArchiveMode.Read))
            {
                foreach (var entry in archive.Entries)
                {
                    string path = Path.Combine(extractionDirectory, entry.FullName.Replace('/', Path.DirectorySeparatorChar));
                    if (entry.FullName.EndsWith("/"))
                    {
                        fileSystemHelper.EnsureDirectoryExists(path);
                        continue;
                    }

                    fileSystemHelper.EnsureDirectoryExists(Path.GetDirectoryName(path));
                    using (var stream = entry.Open())
                    {
                        fileSystemHelper.Save(path, stream);
                    }
                }
            }
        }
    }
}
