/*
 * Holds a directory entry built in memory rather than read from disk: it has no contents, and the
 * entries below it exist only as callers add them.
 */
namespace Telerik.BlackDragon.Common.IO
{
    using System.Collections.Generic;

    /// <summary>
    /// A directory entry by name that carries the entries below it, such as a dropped folder.
    /// </summary>
    public class DirectoryInfo : IFileSystemEntry
    {
        private readonly List<IFileSystemEntry> children = new List<IFileSystemEntry>();

        public DirectoryInfo(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Not a disk path; it is just the name.
        /// </summary>
        public string FullPath
        {
            get { return this.Name; }
        }

        public IFileContents Contents
        {
            get { return null; }
        }

        public IEnumerable<IFileSystemEntry> Children
        {
            get { return this.children; }
        }

        /// <summary>
        /// Appends in call order and keeps duplicates; a null sequence throws.
        /// </summary>
        public void AddChildren(IEnumerable<IFileSystemEntry> entries)
        {
            this.children.AddRange(entries);
        }

        public bool IsDirectory()
        {
            return true;
        }
    }
}
