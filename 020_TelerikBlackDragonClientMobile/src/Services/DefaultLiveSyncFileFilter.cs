/*
 * Supplies the default live sync ignore patterns from a file embedded as a manifest resource in
 * this assembly, not from the project on disk. It overrides the base class hook
 * GetFilterPatternsAsync and parses the resource stream with the inherited GetFilterPatternsCore.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Filtering;
using Telerik.BlackDragon.Common.IO;
using Telerik.BlackDragon.Common.Tasks;

namespace Telerik.BlackDragon.Client.Mobile.Services
{
    /// <summary>
    /// Provides default filters for live sync process.
    /// </summary>
    public class DefaultLiveSyncFileFilter : AbIgnoreFileFilterBase
    {
        private const string LiveSyncFileFilterResourceName = ".liveSync.abignore";

        public DefaultLiveSyncFileFilter(IFileContentsProvider fileContentsProvider, FileSystemReference rootReference) : base(fileContentsProvider, rootReference)
        {
        }

        protected override Task<IEnumerable<string>> GetFilterPatternsAsync()
        {
            // The lookup is synchronous, so the patterns are wrapped in an already completed task.
            return TaskHelpers.FromResult(this.GetDefaultFilterPatternsIfAny(LiveSyncFileFilterResourceName));
        }

        private IEnumerable<string> GetDefaultFilterPatternsIfAny(string filterFileName)
        {
            var executingAssembly = Assembly.GetExecutingAssembly();
            // The resource is looked up by exact name, and GetManifestResourceStream returns null
            // when no resource has that name.
            using (var stream = executingAssembly.GetManifestResourceStream(filterFileName))
            {
                // ToArray finishes reading the patterns before the using block disposes the
                // stream.
                return GetFilterPatternsCore(stream).ToArray();
            }
        }
    }
}
