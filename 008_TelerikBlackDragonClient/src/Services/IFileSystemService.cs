using System;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Services
{
    /// <summary>
    /// Provides an abstraction over sandboxed file system.
    /// </summary>
    public interface IFileSystemService : IFileContentsProvider
    {
        /// <summary>
        /// Occurs when a file or folder has been saved.
        /// </summary>
        event EventHandler<FileSavedEventArgs> FileSaved;

        /// <summary>
        /// Saves contents to a specified destination.
        /// </summary>
        /// <param name="reference">The destination.</param>
        /// <param name="contents">The contents.</param>
        System.Threading.Tasks.Task SaveContentsAsync(FileSystemReference reference, IFileContents contents);

        /// <summary>
        /// Creates a new directory over the specified reference.
        /// </summary>
        /// <param name="reference">Relative path of the new directory in the user isolated storage.</param>
        void CreateDirectory(FileSystemReference reference);

        /// <summary>
        /// Creates a new file and saves contents.
        /// </summary>
        /// <param name="reference">Relative path of the new file in the user isolated storage.</param>
        /// <param name="contents">Initial contents of the file.</param>
        void CreateNew(FileSystemReference reference, IFileContents contents);

        /// <summary>
        /// Copies a file over the sandboxed storage
        /// </summary>
        void Copy(FileSystemReference source, FileSystemReference destination);

        /// <summary>
        /// Deletes a file and all the folders at the specified path.
        /// If everything is empty hierarchy to the upper recursively is deleted.
        /// </summary>
        /// <param name="reference">Reference of the path to be deleted.</param>
        void Delete(FileSystemReference reference);

        /// <summary>
        /// True when the file or folder is there.
        /// </summary>
        bool Exists(FileSystemReference reference);

        /// <summary>
        /// Moves a path to another destination and update all references accordingly
        /// </summary>
        /// <param name="source">Original path to be moved.</param>
        /// <param name="destination">New path.</param>
        void Rename(FileSystemReference source, FileSystemReference destination);
    }
}
