/*
 * Serves file operations to the rest of the client by forwarding each call to the imported
 * LocalStorage, and raises FileSaved after a save so that listeners can react. The async members
 * do their work synchronously on the calling thread and return tasks that are already complete, so
 * awaiting them continues without yielding.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.IO;
using Telerik.BlackDragon.Common.IO;
using Telerik.BlackDragon.Common.Tasks;

namespace Telerik.BlackDragon.Client.Services
{
    [Export(typeof(IFileContentsProvider))]
    [Export(typeof(IFileSystemService))]
    internal class FileSystemService : IFileSystemService, IFileContentsProvider
    {
        public event EventHandler<FileSavedEventArgs> FileSaved;

        [Import]
        public ILocalStorage LocalStorage { get; set; }

        /// <summary>
        /// If LocalStorage.Save throws, the exception escapes directly rather than inside a faulted
        /// task, and FileSaved is not raised.
        /// </summary>
        public Task SaveContentsAsync(FileSystemReference reference, IFileContents contents)
        {
            this.LocalStorage.Save(reference, contents);
            this.RaiseFileSaved(reference);
            return TaskCompletionSource.CompletedTask;
        }

        public void CreateDirectory(FileSystemReference reference)
        {
            this.LocalStorage.CreateDirectory(reference);
        }

        public void CreateNew(FileSystemReference reference, IFileContents contents)
        {
            this.LocalStorage.Create(reference, contents);
        }

        public void Delete(FileSystemReference reference)
        {
            this.LocalStorage.Delete(reference);
        }

        public void Rename(FileSystemReference source, FileSystemReference destination)
        {
            this.LocalStorage.Rename(source, destination);
        }

        public void Copy(FileSystemReference source, FileSystemReference destination)
        {
            this.LocalStorage.Copy(source, destination);
        }

        public bool Exists(FileSystemReference reference)
        {
            return this.LocalStorage.Exists(reference);
        }

        public Task<IFileContents> GetContentsAsync(FileSystemReference reference)
        {
            var fileContents = this.LocalStorage.GetContents(reference);
            return TaskHelpers.FromResult(fileContents);
        }

        /// <summary>
        /// The delegate is copied into a local first, so a handler that unsubscribes on another
        /// thread between the null check and the call cannot leave it invoking null.
        /// </summary>
        private void RaiseFileSaved(FileSystemReference reference)
        {
            var fileSaved = this.FileSaved;
            if (fileSaved != null)
            {
                var eventArgs = new FileSavedEventArgs(reference);
                fileSaved(this, eventArgs);
            }
        }
    }
}
