using System.ComponentModel.Composition;
using System.IO;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.IO
{
    /// <summary>
    /// Represents a base class for local storage on client.
    /// </summary>
    [InheritedExport(typeof(ILocalStorage))]
    public abstract class LocalStorageBase : ILocalStorage
    {
        /// <summary>
        /// Represents the full path to the client root.
        /// </summary>
        public abstract string ClientRootPath { get; }

        /// <summary>
        /// Gets the file helper used for file system operations.
        /// </summary>
        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        /// <summary>
        /// Gets the contents of a file that's <see cref="IFileSystem"/> path is the given <see cref="FileSystemReference"/>.
        /// </summary>
        /// <param name="reference">A file system reference to create a <see cref="IFileContents"/> for.</param>
        /// <returns>An <see cref="IFileContents"/> instance.</returns>
        public IFileContents GetContents(FileSystemReference reference)
        {
            // No existence check is made; the contents object is created for the path as given.
            var localPath = this.GetClientPath(reference);
            return new LocalFileContents(localPath);
        }

        /// <summary>
        /// Checks if an item represented by the given <see cref="FileSystemReference"/> exists.
        /// </summary>
        /// <param name="reference">.The reference to the item.</param>
        /// <returns><value>True</value> if item with such a reference exists, otherwise <value>false</value>.</returns>
        public bool Exists(FileSystemReference reference)
        {
            string localPath = this.GetClientPath(reference);

            // IsDirectory on the reference decides which check runs, so a file at a path
            // referenced as a directory reports false.
            if (reference.IsDirectory)
            {
                return this.FileSystemHelper.DirectoryExists(localPath);
            }

            return this.FileSystemHelper.FileExists(localPath);
        }

        /// <summary>
        /// Creates a new directory for a file that's <see cref="IFileSystem"/> path is the given <see cref="FileSystemReference"/>.
        /// </summary>
        /// <param name="reference">The <see cref="FileSystemReference"/> to a directory that will be created on this storage.</param>
        public void CreateDirectory(FileSystemReference reference)
        {
            var clientPath = this.GetClientPath(reference);
            this.FileSystemHelper.EnsureDirectoryExists(clientPath);
        }

        /// <summary>
        /// Creates a new file that's <see cref="IFileSystem"/> path is the given <see cref="FileSystemReference"/>.
        /// </summary>
        /// <param name="reference">The <see cref="FileSystemReference"/> to the file that will be created.</param>
        /// <param name="contents">The new contents of the file that will be created.</param>
        public void Create(FileSystemReference reference, IFileContents contents)
        {
            // Create and Save share one path, so whether an existing file is overwritten depends
            // on FileSystemHelper.Save.
            this.Save(reference, contents);
        }

        /// <summary>
        /// Creates a new file that's <see cref="IFileSystem"/> path is the given <see cref="FileSystemReference"/>.
        /// </summary>
        /// <param name="reference">The <see cref="FileSystemReference"/> to the file that will be created.</param>
        /// <param name="stream">Stream containing file content.</param>
        public void Create(FileSystemReference reference, Stream stream)
        {
            this.Save(reference, stream);
        }

        /// <summary>
        /// Saves a new file contents for a file that's <see cref="IFileSystem"/> path is the given <see cref="FileSystemReference"/>.
        /// </summary>
        /// <param name="reference">The <see cref="FileSystemReference"/> to the file that will be updated.</param>
        /// <param name="contents">The new contents of the file that will be updated.</param>
        public void Save(FileSystemReference reference, IFileContents contents)
        {
            // The stream is disposed here after saving, so the caller does not own it; the stream
            // overload leaves disposal to its caller.
            using (Stream stream = contents.OpenRead())
            {
                this.Save(reference, stream);
            }
        }

        /// <summary>
        /// Saves the file that's <see cref="IFileSystem"/> path is the given <see cref="FileSystemReference"/> in the local app book.
        /// </summary>
        /// <param name="reference">The <see cref="FileSystemReference"/> to the file that will be updated.</param>
        /// <param name="stream">Stream containing file content.</param>
        public void Save(FileSystemReference reference, Stream stream)
        {
            var localPath = this.GetClientPath(reference);
            this.FileSystemHelper.Save(localPath, stream);
        }

        /// <summary>
        /// Copy a file that's <see cref="IFileSystem"/> path is the given <see cref="FileSystemReference"/> to a new file with a new <see cref="FileSystemReference"/>.
        /// </summary>
        /// <param name="source">The <see cref="FileSystemReference"/> to the source file that needs to be copied.</param>
        /// <param name="destination">The <see cref="FileSystemReference"/> to the destination file.</param>
        public void Copy(FileSystemReference source, FileSystemReference destination)
        {
            var sourceLocalPath = this.GetClientPath(source);
            var destinationLocalPath = this.GetClientPath(destination);

            // A recursive directory copy needs both references to be directories; every other mix
            // falls back to a file copy.
            if (source.IsDirectory && destination.IsDirectory)
            {
                FileSystemHelper.CopyDirectory(sourceLocalPath, destinationLocalPath, true);
            }
            else
            {
                FileSystemHelper.Copy(sourceLocalPath, destinationLocalPath);
            }
        }

        /// <summary>
        /// Renames a file for a file that's <see cref="IFileSystem"/> path is the given <see cref="FileSystemReference"/>.
        /// </summary>
        /// <param name="source">The <see cref="FileSystemReference"/> to the file/directory being renamed.</param>
        /// <param name="destination">The <see cref="FileSystemReference"/> to the destination file/directory.</param>
        public void Rename(FileSystemReference source, FileSystemReference destination)
        {
            var sourceLocalPath = this.GetClientPath(source);
            var destinationLocalPath = this.GetClientPath(destination);
            this.FileSystemHelper.Rename(sourceLocalPath, destinationLocalPath);
        }

        /// <summary>
        /// Deletes a file that's <see cref="IFileSystem"/> path is the given <see cref="FileSystemReference"/>.
        /// </summary>
        /// <param name="reference">The <see cref="FileSystemReference"/> to the file that will be deleted.</param>
        public void Delete(FileSystemReference reference)
        {
            var localPath = this.GetClientPath(reference);
            this.FileSystemHelper.Delete(localPath);
        }

        /// <summary>
        /// Gets the CLIENT path for a given <see cref="FileSystemReference"/>.
        /// </summary>
        /// <param name="reference">The <see cref="FileSystemReference"/> to get a path for.</param>
        /// <returns>The CLIENT path for a given <see cref="FileSystemReference"/>.</returns>
        public abstract string GetClientPath(FileSystemReference reference);
    }
}
