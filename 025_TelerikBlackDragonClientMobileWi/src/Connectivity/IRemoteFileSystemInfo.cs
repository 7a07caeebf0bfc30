using System;
using System.Collections.Generic;
using System.IO;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.Connectivity
{
    /// <summary>
    /// Provides a file system element abstraction on top of a real file or directory entry.
    /// </summary>
    public interface IRemoteFileSystemInfo
    {
        /// <summary>
        /// Gets the creation time of this remote file system element.
        /// </summary>
        DateTime CreationTime { get; }

        /// <summary>
        /// Gets the attributes of this remote file system element.
        /// </summary>
        FileAttributes FileAttributes { get; }

        /// <summary>
        /// Gets the last access time of this remote file system element.
        /// </summary>
        DateTime LastAccessTime { get; }

        /// <summary>
        /// Gets the last write time of this remote file system element.
        /// </summary>
        DateTime LastWriteTime { get; }

        /// <summary>
        /// Gets the size in bytes of this element.
        /// </summary>
        long Length { get; }

        /// <summary>
        /// Gets the path of this element.
        /// </summary>
        string Path { get; }

        /// <summary>
        /// Gets the child elements of this element.
        /// </summary>
        IList<IRemoteFileSystemInfo> Children { get; }

        /// <summary>
        /// Determines whether the current element is a directory or not.
        /// </summary>
        /// <returns>A value indicating whether the current element is directory or not.</returns>
        bool IsDirectory();
    }
}
