/*
 * Snapshot of one file or directory on the device, built from the native file-info record. The
 * three 64-bit file times are rebuilt from their high and low halves and converted to local
 * DateTime. Children starts empty, and a directory listing fills it in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Telerik.BlackDragon.Common;
using Microsoft.VisualStudio.DeviceConnectivity.Interop;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.Connectivity
{
    public class RemoteFileSystemInfo : IRemoteFileSystemInfo
    {
        public DateTime CreationTime { get; private set; }

        public FileAttributes FileAttributes { get; private set; }

        public DateTime LastAccessTime { get; private set; }

        public DateTime LastWriteTime { get; private set; }

        public long Length { get; private set; }

        public string Path { get; private set; }

        public IList<IRemoteFileSystemInfo> Children { get; private set; }

        public static IRemoteFileSystemInfo Create(string path, tagFileInfo fileinfo)
        {
            // The high half is shifted into the upper 32 bits and the low half added: high 1 and
            // low 5 give 4294967301, a count of 100-nanosecond ticks that DateTime.FromFileTime
            // turns into a local time.
            long creationTime = ((long)fileinfo.m_CreationTime.dwHighDateTime << 32)
                                + fileinfo.m_CreationTime.dwLowDateTime;
            long lastAccessTime = ((long)fileinfo.m_LastAccessTime.dwHighDateTime << 32)
                                + fileinfo.m_LastAccessTime.dwLowDateTime;
            long lastWriteTime = ((long)fileinfo.m_LastWriteTime.dwHighDateTime << 32)
                                + fileinfo.m_LastWriteTime.dwLowDateTime;

            return new RemoteFileSystemInfo()
            {
                Path = path,
                Length = fileinfo.m_FileSize,
                CreationTime = DateTime.FromFileTime(creationTime),
                LastAccessTime = DateTime.FromFileTime(lastAccessTime),
                LastWriteTime = DateTime.FromFileTime(lastWriteTime),
                FileAttributes = (FileAttributes)fileinfo.m_FileAttributes,
                Children = new List<IRemoteFileSystemInfo>()
            };
        }

        /// <summary>
        /// True whenever the Directory flag is set, regardless of other attributes such as Hidden
        /// or ReadOnly.
        /// </summary>
        public bool IsDirectory()
        {
            return this.FileAttributes.HasFlag(FileAttributes.Directory);
        }
    }
}
