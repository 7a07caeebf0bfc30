/*
 * MEF-exported factory that builds a filter from the imported file contents provider, the root and
 * the configuration. It awaits the filter's asynchronous initialization before returning it, so a
 * failure during initialization faults the returned task.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

using Telerik.BlackDragon.Common.Filtering;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.SelnoRex.Core
{
    [Export(typeof(IBuildPackageFilesFilterFactory))]
    public class BuildPackageFilesFilterFactory : IBuildPackageFilesFilterFactory
    {
        /// <summary>
        /// MEF sets this property before Create is used.
        /// </summary>
        [Import]
        public IFileContentsProvider FileContentsProvider { get; set; }

        public async Task<IFilesFilter> Create(FileSystemReference rootReference, string configuration)
        {
            var filesFilter = new AbIgnoreFileFilter(this.FileContentsProvider, rootReference, configuration);

            await filesFilter.InitlializeAsync();

            return filesFilter;
        }
    }
}
