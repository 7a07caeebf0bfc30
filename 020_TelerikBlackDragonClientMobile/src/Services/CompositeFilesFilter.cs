/*
 * Combines file filters so that a file passes only if every inner filter accepts it.
 */
namespace Telerik.BlackDragon.Client.Mobile.Services
{
    using System.Collections.Generic;
    using System.Linq;

    using Telerik.BlackDragon.Common.Filtering;
    using Telerik.BlackDragon.Common.IO;

    public class CompositeFilesFilter : IFilesFilter
    {
        private readonly IEnumerable<IFilesFilter> fileFilters;

        public CompositeFilesFilter(params IFilesFilter[] fileFilters) : this(fileFilters.AsEnumerable())
        {
        }

        /// <summary>
        /// The sequence is kept by reference and enumerated again on each Apply or IsMatch call.
        /// </summary>
        public CompositeFilesFilter(IEnumerable<IFilesFilter> fileFilters)
        {
            this.fileFilters = fileFilters;
        }

        /// <summary>
        /// Feeds each filter the previous one's output, in sequence order; with no filters the
        /// input comes back as is.
        /// </summary>
        public IEnumerable<FileSystemReference> Apply(IEnumerable<FileSystemReference> files)
        {
            IEnumerable<FileSystemReference> result = files;

            foreach (var fileFilter in this.fileFilters)
            {
                result = fileFilter.Apply(result);
            }

            return result;
        }

        public bool IsMatch(FileSystemReference file)
        {
            // All stops at the first rejecting filter and is true when there are no filters.
            var result = this.fileFilters.All(filterFilter => filterFilter.IsMatch(file));

            return result;
        }
    }
}
