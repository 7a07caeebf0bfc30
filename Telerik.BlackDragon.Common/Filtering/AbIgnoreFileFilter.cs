/*
 * Supplies the pattern list that AbIgnoreFileFilterBase turns into rules when InitlializeAsync
 * runs. It reads the root ignore file through the file contents provider, then appends the
 * patterns of the configuration's file. Because they come later and the last matching pattern
 * decides, the configuration's patterns override the root ones.
 */
namespace Telerik.BlackDragon.Common.Filtering
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Common.IO;

    /// <summary>
    /// The ignore patterns of a project: those of its ".abignore" file, then those of the file for the configuration,
    /// such as ".debug.abignore"; a missing file adds none.
    /// </summary>
    public class AbIgnoreFileFilter : AbIgnoreFileFilterBase
    {
        private const string IgnoreFileName = ".abignore";

        private readonly string configuration;

        public AbIgnoreFileFilter(IFileContentsProvider fileContentsProvider, FileSystemReference rootReference, string configuration)
            : base(fileContentsProvider, rootReference)
        {
            this.configuration = configuration;
        }

        protected override async Task<IEnumerable<string>> GetFilterPatternsAsync()
        {
            var patterns = (await this.ReadPatternsAsync(IgnoreFileName)).ToList();
            if (!string.IsNullOrEmpty(this.configuration))
            {
                // The configuration name is lower-cased invariantly, so "Debug" reads
                // ".debug.abignore". A null or empty configuration reads only the root file.
                patterns.AddRange(await this.ReadPatternsAsync("." + this.configuration.ToLowerInvariant() + IgnoreFileName));
            }

            return patterns;
        }

        private async Task<IEnumerable<string>> ReadPatternsAsync(string fileName)
        {
            try
            {
                var contents = await this.FileContentsProvider.GetContentsAsync(this.RootReference.CreateCombinedFilePath(fileName));
                // A provider that returns null for a missing file is treated the same as one that
                // throws not-found.
                if (contents == null)
                {
                    return Enumerable.Empty<string>();
                }

                using (var stream = contents.OpenRead())
                {
                    // ToArray reads every line while the stream is still open.
                    // GetFilterPatternsCore is a lazy iterator, and enumerating it after the using
                    // block has closed the stream would fail.
                    return GetFilterPatternsCore(stream).ToArray();
                }
            }
            catch (FileNotFoundException)
            {
                // Both not-found cases give no patterns; other I/O errors propagate.
                return Enumerable.Empty<string>();
            }
            catch (DirectoryNotFoundException)
            {
                return Enumerable.Empty<string>();
            }
        }
    }
}
