namespace Telerik.BlackDragon.Common.Helpers
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Threading.Tasks;

    /// <summary>
    /// Writes an assembly's embedded files out to disk.
    /// </summary>
    public static class AssemblyResourceExtensions
    {
        /// <summary>
        /// Extracts every manifest resource whose name starts with <paramref name="folder"/> and a path
        /// separator (e.g. "WebBrowser/locales.zip") to the same relative path under
        /// <paramref name="targetDirectory"/>.
        /// </summary>
        public static Task ExtractResourcesAsync(this Assembly assembly, string targetDirectory, string folder, IFileSystemHelper fileSystemHelper)
        {
            return Task.Run(() =>
            {
                foreach (string name in assembly.GetManifestResourceNames())
                {
                    string relativePath = name.Replace('\\', '/');
                    if (!relativePath.StartsWith(folder + "/", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    string path = Path.Combine(targetDirectory, relativePath.Replace('/', Path.DirectorySeparatorChar));
                    fileSystemHelper.EnsureDirectoryExists(Path.GetDirectoryName(path));
                    using (Stream stream = assembly.GetManifestResourceStream(name))
                    {
                        fileSystemHelper.Save(path, stream);
                    }
                }
            });
        }
    }
}
