namespace Telerik.BlackDragon.Common.Helpers
{
    using System.IO;
    using System.IO.Compression;

    /// <summary>
    /// Unpacks the zip packages that ship beside the assemblies.
    /// </summary>
    public static class PackageHelper
    {
        /// <summary>
        /// Extracts every file of the zip package into the destination folder, replacing files that are there.
        /// </summary>
        public static void ExtractPackage(string packagePath, string destinationPath, IFileSystemHelper fileSystemHelper)
        {
            fileSystemHelper.EnsureDirectoryExists(destinationPath);

            using (var packageStream = fileSystemHelper.OpenFile(packagePath))
            using (var archive = new ZipArchive(packageStream, ZipArchiveMode.Read))
            {
                foreach (var entry in archive.Entries)
                {
                    var entryPath = Path.Combine(destinationPath, entry.FullName);
                    if (string.IsNullOrEmpty(entry.Name))
                    {
                        fileSystemHelper.EnsureDirectoryExists(entryPath);
                        continue;
                    }

                    using (var entryStream = entry.Open())
                    {
                        fileSystemHelper.Save(entryPath, entryStream);
                    }
                }
            }
        }
    }
}
