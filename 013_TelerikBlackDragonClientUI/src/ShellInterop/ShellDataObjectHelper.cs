/*
 * Reads files that a drag-drop source supplies only in memory, not on disk, and turns them into
 * IFileSystemEntry trees. HasFileContents tells callers whether the data object carries both the
 * descriptor list and the per-file contents. GetFileContents parses the descriptor block in list
 * order and calls ReadContents once per file entry, passing the entry's position as the index into
 * the data object's COM interface. Directory entries are registered by full path, so later entries
 * whose names have a '\' prefix can be attached under them.
 */
namespace Telerik.BlackDragon.Client.UI.ShellInterop
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Text;
    using System.Windows;
    using Telerik.BlackDragon.Common.IO;
    using ComDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;

    /// <summary>
    /// Reads the shell's virtual file formats (FileGroupDescriptorW + FileContents) from a drag-drop data object,
    /// as given by sources that drop files that are not on disk (mail attachments, archive entries).
    /// </summary>
    public static class ShellDataObjectHelper
    {
        /// <summary>
        /// Both format names must be present for HasFileContents, and the contents format is also
        /// looked up by its registered id in ReadContents.
        /// </summary>
        private const string FileGroupDescriptorFormat = "FileGroupDescriptorW";
        private const string FileContentsFormat = "FileContents";
        /// <summary>
        /// The descriptor block is a 4-byte count followed by that many fixed-size records. For
        /// example, record 2 starts at 4 + 2 * 592 = 1188, and its name field then starts at 1188 +
        /// 72 = 1260.
        /// </summary>
        private const int FileDescriptorSize = 592;
        private const int FileAttributesOffset = 36;
        private const int FileNameOffset = 72;
        /// <summary>
        /// The name field is 520 bytes of UTF-16, which is at most 260 characters, padded with
        /// '\0'.
        /// </summary>
        private const int FileNameBytes = 520;
        private const int FileAttributeDirectory = 0x10;

        public static bool HasFileContents(DataObject dataObject)
        {
            return dataObject.GetDataPresent(FileGroupDescriptorFormat) && dataObject.GetDataPresent(FileContentsFormat);
        }

        /// <summary>
        /// The dropped entries; names holding '\' are placed under the directory entries they name.
        /// </summary>
        public static IEnumerable<IFileSystemEntry> GetFileContents(DataObject dataObject)
        {
            var roots = new List<IFileSystemEntry>();
            var directories = new Dictionary<string, Common.IO.DirectoryInfo>(StringComparer.OrdinalIgnoreCase);
            // Each call returns a new list, so a data object without the descriptor format gives
            // an empty enumeration rather than null.
            var descriptor = dataObject.GetData(FileGroupDescriptorFormat) as MemoryStream;
            if (descriptor == null)
            {
                return roots;
            }

            byte[] data = descriptor.ToArray();
            // The first four bytes hold the record count. The loop trusts this value and reads
            // that many records from the array.
            int count = BitConverter.ToInt32(data, 0);
            for (int index = 0; index < count; index++)
            {
                int offset = 4 + (index * FileDescriptorSize);
                string name = Encoding.Unicode.GetString(data, offset + FileNameOffset, FileNameBytes);
                // The text is cut at the first terminator, so the padding after the name is
                // dropped.
                name = name.IndexOf('\0') >= 0 ? name.Substring(0, name.IndexOf('\0')) : name;
                bool isDirectory = (BitConverter.ToInt32(data, offset + FileAttributesOffset) & FileAttributeDirectory) != 0;
                // For "docs\a.txt" the separator is at 4, so the parent path is "docs" and the
                // entry name is "a.txt". For "a.txt" the separator is -1, so the parent path is
                // null and the entry name is the whole string.
                int separator = name.LastIndexOf('\\');
                string parentPath = separator < 0 ? null : name.Substring(0, separator);
                string entryName = name.Substring(separator + 1);

                IFileSystemEntry entry;
                if (isDirectory)
                {
                    var directory = new Common.IO.DirectoryInfo(entryName);
                    // Directories are keyed by their full relative path, ignoring case. A second
                    // directory with the same path replaces the first as the parent of any later
                    // entries.
                    directories[name] = directory;
                    entry = directory;
                }
                else
                {
                    // Contents are read eagerly here, one COM call per file. By the time the list
                    // is returned, every file's bytes are already in memory.
                    entry = new VirtualFileEntry(entryName, name, FileContents.FromByteArray(ReadContents(dataObject, index)));
                }

                Common.IO.DirectoryInfo parent;
                // A parent is found only if its directory record came earlier in the list. An
                // entry whose parent is missing or appears later becomes a root.
                if (parentPath != null && directories.TryGetValue(parentPath, out parent))
                {
                    parent.AddChildren(new[] { entry });
                }
                else
                {
                    roots.Add(entry);
                }
            }

            return roots;
        }

        /// <summary>
        /// The FileContents of one entry; WPF's GetData gives only the first, so the COM interface is asked by index.
        /// </summary>
        private static byte[] ReadContents(DataObject dataObject, int index)
        {
            // lindex selects which dropped entry's contents the source returns. Both stream and
            // global-memory media are accepted, and the branch below handles whichever one
            // arrives.
            var format = new FORMATETC
            {
                cfFormat = (short)DataFormats.GetDataFormat(FileContentsFormat).Id,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = index,
                tymed = TYMED.TYMED_ISTREAM | TYMED.TYMED_HGLOBAL
            };
            STGMEDIUM medium;
            ((ComDataObject)dataObject).GetData(ref format, out medium);
            try
            {
                if (medium.tymed == TYMED.TYMED_ISTREAM)
                {
                    var stream = (IStream)Marshal.GetObjectForIUnknown(medium.unionmember);
                    var result = new MemoryStream();
                    var buffer = new byte[4096];
                    // IStream.Read reports the byte count through a pointer, so four bytes of
                    // unmanaged memory are used for it and are freed in the finally block.
                    IntPtr readCount = Marshal.AllocCoTaskMem(sizeof(int));
                    try
                    {
                        while (true)
                        {
                            stream.Read(buffer, buffer.Length, readCount);
                            int read = Marshal.ReadInt32(readCount);
                            // The loop ends on a read of zero bytes, which is how the stream
                            // signals its end.
                            if (read <= 0)
                            {
                                break;
                            }

                            result.Write(buffer, 0, read);
                        }
                    }
                    finally
                    {
                        Marshal.FreeCoTaskMem(readCount);
                        // This drops the reference the runtime wrapper took. ReleaseStgMedium in
                        // the outer finally still releases the medium's own reference.
                        Marshal.ReleaseComObject(stream);
                    }

                    return result.ToArray();
                }

                // Any medium that is not a stream is handled as an HGLOBAL. Its whole allocation
                // size is locked, copied and unlocked.
                int size = (int)GlobalSize(medium.unionmember);
                var bytes = new byte[size];
                IntPtr pointer = GlobalLock(medium.unionmember);
                try
                {
                    Marshal.Copy(pointer, bytes, 0, size);
                }
                finally
                {
                    GlobalUnlock(medium.unionmember);
                }

                return bytes;
            }
            finally
            {
                // This runs on both paths and after any exception, so the medium handed over by
                // the source is always released.
                ReleaseStgMedium(ref medium);
            }
        }

        [DllImport("ole32.dll")]
        private static extern void ReleaseStgMedium(ref STGMEDIUM medium);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalLock(IntPtr handle);

        [DllImport("kernel32.dll")]
        private static extern bool GlobalUnlock(IntPtr handle);

        [DllImport("kernel32.dll")]
        private static extern UIntPtr GlobalSize(IntPtr handle);

        /// <summary>
        /// A dropped file that exists only in the data object.
        /// </summary>
        private class VirtualFileEntry : IFileSystemEntry
        {
            public VirtualFileEntry(string name, string fullPath, IFileContents contents)
            {
                this.Name = name;
                this.FullPath = fullPath;
                this.Contents = contents;
            }

            public string Name { get; private set; }

            public string FullPath { get; private set; }

            public IFileContents Contents { get; private set; }

            public bool IsDirectory()
            {
                return false;
            }
        }
    }
}
