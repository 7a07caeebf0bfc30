/*
 * A file filter for cloud project sync. It hands its base class a fixed list of patterns. The list
 * covers project and solution files, user option files, and everything under the .ab, bin, obj and
 * typings folders.
 */
namespace Telerik.BlackDragon.Client.CloudProjects
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using Telerik.BlackDragon.Common.Filtering;
    using Telerik.BlackDragon.Common.IO;

    public class CloudAppSyncFileFilter : AbIgnoreFileFilterBase
    {
        public CloudAppSyncFileFilter(IFileContentsProvider fileContentsProvider, FileSystemReference rootReference)
            : base(fileContentsProvider, rootReference)
        {
        }

        protected override Task<IEnumerable<string>> GetFilterPatternsAsync()
        {
            string[] patterns = new[] { 
                "*.iceproj*",
                "*.sln",
                "*.suo",
                ".ab/**/*",
                "bin/**/*",
                "obj/**/*",
                "typings/**/*" };

            // Task.FromResult completes at once, since the list needs no I/O. A new array is built
            // on every call.
            return Task.FromResult(patterns.AsEnumerable());
        }
    }
}
