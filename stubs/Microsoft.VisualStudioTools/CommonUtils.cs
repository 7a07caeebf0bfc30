// Stand-in for the project-system base's path helpers (Microsoft.VisualStudioTools.CommonUtils).
using System;
using System.IO;

namespace Microsoft.VisualStudioTools
{
    public static class CommonUtils
    {
        /// <summary>
        /// The full path of a file given relative to a root (or already rooted).
        /// </summary>
        public static string GetAbsoluteFilePath(string root, string relativePath)
        {
            return Path.GetFullPath(Path.Combine(root ?? string.Empty, relativePath ?? string.Empty));
        }

        /// <summary>
        /// The full path of a directory given relative to a root, ending with a separator.
        /// </summary>
        public static string GetAbsoluteDirectoryPath(string root, string relativePath)
        {
            return NormalizeDirectoryPath(GetAbsoluteFilePath(root, relativePath));
        }

        /// <summary>
        /// The path with one trailing separator.
        /// </summary>
        public static string NormalizeDirectoryPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            return path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        }

        public static bool IsSamePath(string path1, string path2)
        {
            if (path1 == null || path2 == null)
            {
                return path1 == path2;
            }

            return string.Equals(
                Path.GetFullPath(path1).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar),
                Path.GetFullPath(path2).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar),
                StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsSameDirectory(string path1, string path2)
        {
            return IsSamePath(path1, path2);
        }
    }
}
