/*
 * Implements IFileSystemHelper over System.IO's File, Directory and DriveInfo, and is exported
 * through MEF to importers of the interface. Most writing methods first create missing parent
 * folders through EnsureDirectoryExists. Save builds on OpenFileForWriting, while ReadFileAsText
 * and TryOpenFileForReading build on OpenFile. Failures reach the caller as System.IO exceptions,
 * except in CanWrite, TryOpenFileForReading and TryGetDriveAvailableFreeSpace, which turn the
 * expected ones into false or null.
 */
namespace Telerik.BlackDragon.Common.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.IO;
    using Telerik.BlackDragon.Common.IO;
    using System.Linq;
    using System.Threading;

    /// <summary>
    /// The local file system.
    /// </summary>
    [Export(typeof(IFileSystemHelper))]
    public class FileSystemHelper : IFileSystemHelper
    {
        /// <summary>
        /// Pause between attempts in TryOpenFileForReading. With maxTries 5, a locked file costs at
        /// most four pauses, 400 ms in all.
        /// </summary>
        private const int RetryDelayMilliseconds = 100;

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        public bool IsDirectoryEmpty(string path)
        {
            // Counts both files and subfolders and stops at the first entry found. A missing
            // directory throws rather than returning true.
            return !Directory.EnumerateFileSystemEntries(path).Any();
        }

        public bool CanWrite(string path)
        {
            // A missing file counts as writable; whether its folder allows creating it is not
            // checked.
            if (!File.Exists(path))
            {
                return true;
            }

            // The ReadOnly attribute is checked first. Only then does an actual open for writing
            // probe locks and access rights.
            if ((File.GetAttributes(path) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                return false;
            }

            try
            {
                // FileMode.Open neither creates nor truncates, so the probe leaves the contents
                // intact.
                using (new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
                {
                    return true;
                }
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        public void EnsureDirectoryExists(string path)
        {
            // An empty path is skipped because Path.GetDirectoryName returns empty for a bare file
            // name and null for a root, and callers pass its result straight in.
            if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        public void EnsureFileExists(string path)
        {
            if (!File.Exists(path))
            {
                this.EnsureDirectoryExists(Path.GetDirectoryName(path));
                // The new empty file is disposed at once so it is not left open.
                File.Create(path).Dispose();
            }
        }

        public Stream CreateFile(string path)
        {
            this.EnsureDirectoryExists(Path.GetDirectoryName(path));
            // File.Create truncates an existing file; the caller owns and must dispose the
            // returned stream.
            return File.Create(path);
        }

        public Stream OpenFile(string path)
        {
            // The share mode lets the open succeed while other handles write to or delete the
            // file.
            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
        }

        /// <summary>
        /// Opens the file, made when missing, without truncating it: writing at a position or setting the length
        /// keeps the rest.
        /// </summary>
        public Stream OpenFileForWriting(string path)
        {
            this.EnsureDirectoryExists(Path.GetDirectoryName(path));
            // FileShare.Read admits other readers but not other writers while this stream is open.
            return new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read);
        }

        /// <summary>
        /// Opens a file that another process may still hold, trying up to maxTries times; null when it can't be opened.
        /// </summary>
        public Stream TryOpenFileForReading(string path, int maxTries)
        {
            // A maxTries of zero or less makes no attempt and returns null.
            for (int attempt = 1; attempt <= maxTries; attempt++)
            {
                try
                {
                    return this.OpenFile(path);
                }
                catch (FileNotFoundException)
                {
                    // A missing file or folder won't appear by retrying, so return at once. These
                    // catches must come before IOException, from which both derive.
                    return null;
                }
                catch (DirectoryNotFoundException)
                {
                    return null;
                }
                catch (IOException)
                {
                    if (attempt < maxTries)
                    {
                        // Sharing violations and access denial may be temporary. The last failing
                        // attempt does not sleep.
                        Thread.Sleep(RetryDelayMilliseconds);
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    if (attempt < maxTries)
                    {
                        Thread.Sleep(RetryDelayMilliseconds);
                    }
                }
            }

            return null;
        }

        public StreamWriter AppendText(string path)
        {
            this.EnsureDirectoryExists(Path.GetDirectoryName(path));
            return File.AppendText(path);
        }

        public string ReadFileAsText(string path)
        {
            // Goes through OpenFile, so a file that another process is writing can still be read.
            using (var reader = new StreamReader(this.OpenFile(path)))
            {
                return reader.ReadToEnd();
            }
        }

        public IFileContents GetFileContents(string path)
        {
            // Loads the whole file into memory at once.
            return FileContents.FromByteArray(File.ReadAllBytes(path));
        }

        public void WriteAllText(string path, string contents)
        {
            this.EnsureDirectoryExists(Path.GetDirectoryName(path));
            File.WriteAllText(path, contents);
        }

        /// <summary>
        /// Writes the rest of the stream to the file, replacing it; the caller keeps the stream.
        /// </summary>
        public void Save(string path, Stream stream)
        {
            using (var destination = this.OpenFileForWriting(path))
            {
                // Copies from the stream's current position, so a stream already read to its end
                // leaves an empty file.
                stream.CopyTo(destination);
                // Without this, shorter content would keep the old file's tail. A 10-byte file
                // overwritten with 4 bytes would keep bytes 5 to 10; SetLength at the position
                // cuts them off.
                destination.SetLength(destination.Position);
            }
        }

        public void Copy(string sourcePath, string destinationPath)
        {
            this.EnsureDirectoryExists(Path.GetDirectoryName(destinationPath));
            File.Copy(sourcePath, destinationPath, true);
        }

        public void CopyDirectory(string sourcePath, string destinationPath, bool overwrite)
        {
            this.EnsureDirectoryExists(destinationPath);
            foreach (var file in Directory.EnumerateFiles(sourcePath))
            {
                var target = Path.Combine(destinationPath, Path.GetFileName(file));
                // Without overwrite, existing targets are kept; passing true is harmless because
                // the target was just found absent.
                if (overwrite || !File.Exists(target))
                {
                    File.Copy(file, target, true);
                }
            }

            foreach (var directory in Directory.EnumerateDirectories(sourcePath))
            {
                // Recurses into each subfolder. Destination folders are created even when every
                // file in them is skipped.
                this.CopyDirectory(directory, Path.Combine(destinationPath, Path.GetFileName(directory)), overwrite);
            }
        }

        public void Rename(string sourcePath, string destinationPath)
        {
            // Directories move as a whole; the destination's parent folder is created only on the
            // file branch.
            if (Directory.Exists(sourcePath))
            {
                Directory.Move(sourcePath, destinationPath);
            }
            else
            {
                this.EnsureDirectoryExists(Path.GetDirectoryName(destinationPath));
                File.Move(sourcePath, destinationPath);
            }
        }

        /// <summary>
        /// Deletes a file or a whole directory; a path that does not exist is left alone.
        /// </summary>
        public void Delete(string path)
        {
            if (Directory.Exists(path))
            {
                // Recursive delete removes all contents of the directory.
                Directory.Delete(path, true);
            }
            else if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public void DeleteEmptyParents(string path)
        {
            // Trailing separators are trimmed, so "C:\a\b\" starts at "C:\a" rather than at
            // "C:\a\b" itself. The given path is never deleted here.
            var parent = Path.GetDirectoryName(path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            // Stops at the first parent that is missing or holds anything, and at the root, where
            // GetDirectoryName returns null.
            while (!string.IsNullOrEmpty(parent) && Directory.Exists(parent) && !Directory.EnumerateFileSystemEntries(parent).Any())
            {
                Directory.Delete(parent);
                parent = Path.GetDirectoryName(parent);
            }
        }

        public IEnumerable<string> EnumerateDirectories(string path)
        {
            return Directory.EnumerateDirectories(path);
        }

        public IEnumerable<string> EnumerateDirectories(string path, string searchPattern, SearchOption searchOption)
        {
            return Directory.EnumerateDirectories(path, searchPattern, searchOption);
        }

        public IEnumerable<string> EnumerateAllDirectories(string path)
        {
            // The "*" pattern with AllDirectories lists every folder at every depth, lazily.
            return Directory.EnumerateDirectories(path, "*", SearchOption.AllDirectories);
        }

        public IEnumerable<string> EnumerateAllFiles(string path)
        {
            return Directory.EnumerateFiles(path, "*", SearchOption.AllDirectories);
        }

        public bool TryGetDriveAvailableFreeSpace(string drive, out long availableFreeSpace)
        {
            try
            {
                availableFreeSpace = new DriveInfo(drive).AvailableFreeSpace;
                return true;
            }
            catch (Exception ex) when (ex is ArgumentException || ex is IOException || ex is UnauthorizedAccessException)
            {
                // The out value must be assigned on every path, so failure reports 0 alongside
                // false.
                availableFreeSpace = 0;
                return false;
            }
        }
    }
}
