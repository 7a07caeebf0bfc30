/*
 * Builds the file filter for a live sync root by pairing a project-level ignore filter with the
 * embedded default live sync patterns, initializing each, and joining them in a
 * CompositeFilesFilter. FileContentsProvider must be imported before Create is called.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Filtering;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Mobile.Services
{
    [Export(typeof(ILiveSyncFilesFilterFactory))]
    public class LiveSyncFilesFilterFactory : ILiveSyncFilesFilterFactory
    {
        [Import]
        public IFileContentsProvider FileContentsProvider { get; set; }

        public async Task<IFilesFilter> Create(FileSystemReference rootReference)
        {
            var abIgnoreFilesFilter = new AbIgnoreFileFilter(this.FileContentsProvider, rootReference, "Debug");
            var liveSyncFilesFilter = new DefaultLiveSyncFileFilter(this.FileContentsProvider, rootReference);

            // The two initializations run one after the other. If the first throws, the second
            // never runs and the exception surfaces from Create.
            await abIgnoreFilesFilter.InitlializeAsync();
            await liveSyncFilesFilter.InitlializeAsync();

            return new CompositeFilesFilter(abIgnoreFilesFilter, liveSyncFilesFilter);
        }
    }
}
