/*
 * Adapts a System.IO file or directory to the entry interface, passing name and full path through
 * and telling directories by the wrapped object's runtime type.
 */
namespace Telerik.BlackDragon.Common.IO
{
    using System.IO;

    /// <summary>
    /// A file or directory on the local disk as a file system entry.
    /// </summary>
    public class FileInfoWrapper : IFileSystemEntry
    {
        private readonly FileSystemInfo info;

        public FileInfoWrapper(FileSystemInfo info)
        {
            this.info = info;
        }

        public string Name
        {
            get { return this.info.Name; }
        }

        public string FullPath
        {
            get { return this.info.FullName; }
        }

        public IFileContents Contents
        {
            // Each read makes a new contents object; the file is opened only when asked.
            get { return this.IsDirectory() ? null : new LocalFileContents(this.info.FullName); }
        }

        public bool IsDirectory()
        {
            return this.info is System.IO.DirectoryInfo;
        }
    }
}
