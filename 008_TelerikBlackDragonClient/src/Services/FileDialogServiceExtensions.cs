namespace Telerik.BlackDragon.Client.Services
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reactive.Linq;

    using Telerik.BlackDragon.Common.IO;

    /// <summary>
    /// Additional methods for the <see cref="IFileDialogService"/> interface.
    /// </summary>
    public static class FileDialogServiceExtensions
    {
        #region Public Methods and Operators

        /// <summary>
        /// Obtains a stream for writing.
        /// </summary>
        /// <param name="service"> The file dialog service. </param>
        /// <param name="filters"> The file type filter. </param>
        /// <returns> The obtained stream. </returns>
        public static Stream OpenWrite(this IFileDialogService service, params FileTypeFilter[] filters)
        {
            // Forwards string.Empty as the first argument; callers that need a different value
            // there must call the two-argument overload directly.
            return service.OpenWrite(string.Empty, filters);
        }

        public static IFileSystemEntry BrowseForSingleFile(this IFileDialogService service, params FileTypeFilter[] filters)
        {
            // Returns null when the dialog yields no entries, and throws InvalidOperationException
            // if more than one entry comes back despite passing false.
            return service.BrowseForFiles(false, filters).SingleOrDefault();
        }

        public static IEnumerable<IFileSystemEntry> BrowseForMultipleFiles(this IFileDialogService service, params FileTypeFilter[] filters)
        {
            // Passing true allows several files to be picked.
            return service.BrowseForFiles(true, filters);
        }

        #endregion
    }
}
