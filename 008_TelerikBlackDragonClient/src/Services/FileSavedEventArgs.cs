namespace Telerik.BlackDragon.Client.Services
{
    using System;
    using Telerik.BlackDragon.Common.IO;

    /// <summary>
    /// Defines the arguments for <see cref="ISaveFileService.FileSaved"/> event.
    /// </summary>
    public class FileSavedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FileSavedEventArgs"/> class.
        /// </summary>
        /// <param name="file">The saved file.</param>
        public FileSavedEventArgs(FileSystemReference file)
        {
            // Settable only here, so the reference cannot be swapped while handlers run.
            this.File = file;
        }

        /// <summary>
        /// Gets the file that has been saved.
        /// </summary>
        /// <value>
        /// The file that has been saved.
        /// </value>
        public FileSystemReference File { get; private set; }
    }
}
