/*
 * Downloads the plugins package and unpacks it into the "Plugins" package cache, unless
 * PackageCacheHelper already reports that cache as present. Each zip entry is resolved to a full
 * path, rejected if it falls outside the cache directory, and otherwise written over any existing
 * file.
 */
using System.ComponentModel.Composition;
using System;
using System.IO;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Helpers;
using SharpCompress.Readers.Zip;
using SharpCompress.Readers;
using SharpCompress.Common;

namespace Telerik.BlackDragon.Client.Mobile.Services
{
    [Export(typeof(IPluginsLoadService))]
    public class PluginsLoadService : IPluginsLoadService
    {
        private readonly Lazy<Task> loadPluginsAssetsTask;

        [Import]
        public IRemotePluginsService RemotePluginsService { get; set; }

        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        public string CachePath
        {
            get
            {
                return PackageCacheHelper.GetCachePath("Plugins");
            }
        }

        public PluginsLoadService()
        {
            // Lazy<Task> defaults to thread-safe execution, so concurrent first calls share a
            // single load. The returned task is cached even if it faults, so a failed load is not
            // retried by this instance.
            this.loadPluginsAssetsTask = new Lazy<Task>(() => this.LoadPluginsAssetsCore());
        }

        public Task LoadPluginsAssets()
        {
            return this.loadPluginsAssetsTask.Value;
        }

        private async Task LoadPluginsAssetsCore()
        {
            if (!PackageCacheHelper.IsCached("Plugins"))
            {
                // Purging first means extraction starts in an empty directory, so stale files are
                // not mixed with the new package.
                PackageCacheHelper.PurgeCachePath("Plugins");

                var pluginsContents = await this.RemotePluginsService.GetPluginsPackage();

                this.ExtractPluginsContents(pluginsContents);
            }
        }

        private void ExtractPluginsContents(Stream pluginsContents)
        {
            var cacheRoot = Path.GetFullPath(this.CachePath);
            // The separator is appended so the prefix test matches whole directory names. For
            // example, with root C:\x\Plugins, the path C:\x\PluginsOld\a would pass a bare
            // StartsWith check but fails against C:\x\Plugins\.
            var cacheRootPrefix = cacheRoot.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal)
                ? cacheRoot
                : cacheRoot + Path.DirectorySeparatorChar;

            // LeaveStreamOpen stops disposal of the reader from closing pluginsContents.
            using (var archiveStream = ZipReader.Open(pluginsContents, new ReaderOptions { LeaveStreamOpen = true }))
            {
                while (archiveStream.MoveToNextEntry())
                {
                    // GetFullPath collapses ".." segments, so a key like ..\..\a resolves above
                    // the root and fails the prefix check. Throwing stops the loop, and entries
                    // written before that stay on disk.
                    var pluginContentsPath = Path.GetFullPath(Path.Combine(cacheRoot, archiveStream.Entry.Key));
                    if (!pluginContentsPath.StartsWith(cacheRootPrefix, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new InvalidDataException(string.Format("Archive entry '{0}' is outside the plugins cache directory.", archiveStream.Entry.Key));
                    }
                    
                    var pluginContentsDirectory = Path.GetDirectoryName(pluginContentsPath);
                    // The parent directory is created for each entry, so files extract correctly
                    // even when the archive has no separate directory entries.
                    this.FileSystemHelper.EnsureDirectoryExists(pluginContentsDirectory);

                    archiveStream.WriteEntryToFile(pluginContentsPath, new ExtractionOptions { Overwrite = true });
                }
            }
        }
    }
}
