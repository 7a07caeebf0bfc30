namespace Telerik.BlackDragon.Common.IO
{
    using System;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Paths as the file system spells them.
    /// </summary>
    public static class WindowsPathHelper
    {
        private static readonly char[] Separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };

        /// <summary>
        /// The full path with each name cased as it stands on disk: "C:\App\WWW\Index.html" gives
        /// "C:\App\www\index.html" when those are the names on disk. Empty when the path does not exist.
        /// </summary>
        public static string GetPhysicalPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }

            try
            {
                var fullPath = Path.GetFullPath(path);
                var current = Path.GetPathRoot(fullPath);
                foreach (var name in fullPath.Substring(current.Length).Split(Separators, StringSplitOptions.RemoveEmptyEntries))
                {
                    var names = Directory.EnumerateFileSystemEntries(current).Select(Path.GetFileName).ToArray();
                    var match = names.FirstOrDefault(x => x == name) ?? names.FirstOrDefault(x => string.Equals(x, name, StringComparison.OrdinalIgnoreCase));
                    if (match == null)
                    {
                        return string.Empty;
                    }

                    current = Path.Combine(current, match);
                }

                return current;
            }
            catch (IOException)
            {
                return string.Empty;
            }
            catch (UnauthorizedAccessException)
            {
                return string.Empty;
            }
        }
    }
}
