namespace Telerik.BlackDragon.Common.IO
{
    /// <summary>
    /// A file or directory picked or dropped by the user: its name, where it is, and for a file its contents.
    /// </summary>
    public interface IFileSystemEntry
    {
        string Name { get; }

        string FullPath { get; }

        /// <summary>
        /// Null for a directory.
        /// </summary>
        IFileContents Contents { get; }

        bool IsDirectory();
    }
}
