namespace Telerik.BlackDragon.Common.Helpers
{
    using System.Collections.Generic;
    using System.IO;
    using Telerik.BlackDragon.Common.IO;

    /// <summary>
    /// Operations on the local file system; a path may name a file or a directory where both make sense.
    /// </summary>
    public interface IFileSystemHelper
    {
        bool FileExists(string path);

        bool DirectoryExists(string path);

        bool IsDirectoryEmpty(string path);

        bool CanWrite(string path);

        void EnsureDirectoryExists(string path);

        void EnsureFileExists(string path);

        Stream CreateFile(string path);

        Stream OpenFile(string path);

        Stream OpenFileForWriting(string path);

        Stream TryOpenFileForReading(string path, int maxTries);

        StreamWriter AppendText(string path);

        string ReadFileAsText(string path);

        IFileContents GetFileContents(string path);

        void WriteAllText(string path, string contents);

        void Save(string path, Stream stream);

        void Copy(string sourcePath, string destinationPath);

        void CopyDirectory(string sourcePath, string destinationPath, bool overwrite);

        void Rename(string sourcePath, string destinationPath);

        void Delete(string path);

        /// <summary>
        /// Deletes the folders above the path, nearest first, while they are empty.
        /// </summary>
        void DeleteEmptyParents(string path);

        IEnumerable<string> EnumerateDirectories(string path);

        IEnumerable<string> EnumerateDirectories(string path, string searchPattern, SearchOption searchOption);

        IEnumerable<string> EnumerateAllDirectories(string path);

        IEnumerable<string> EnumerateAllFiles(string path);

        bool TryGetDriveAvailableFreeSpace(string drive, out long availableFreeSpace);
    }
}
