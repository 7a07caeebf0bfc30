namespace Telerik.BlackDragon.Client.Services
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Threading.Tasks;

    using Telerik.BlackDragon.Client.ServerClient;
    using Telerik.BlackDragon.Common.Data;
    using Telerik.BlackDragon.Common.Data.FileSystemService;
    using Telerik.BlackDragon.Common.Helpers;
    using Telerik.BlackDragon.Common.IO;

    /// <summary>
    /// Downloads the listed files of an application through the file-system contract, one after the other, and
    /// hands the handler each file whose server contents differ from its local ones, and each file the server lacks.
    /// The handler then resolves what it was given.
    /// </summary>
    [Export(typeof(IFileSynchronizationService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class FileSynchronizationService : IFileSynchronizationService
    {
        private readonly ConcurrentDictionary<string, bool> synchronizingFiles = new ConcurrentDictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

        [Import]
        public IHttpServiceContext ServiceContext { get; set; }

        public bool IsSynchronizing
        {
            get { return !this.synchronizingFiles.IsEmpty; }
        }

        public event EventHandler<EventArgs<IEnumerable<string>>> FilesSynchronized;

        public bool IsFileSynchronizing(string relativePath)
        {
            return this.synchronizingFiles.ContainsKey(relativePath);
        }

        public async Task SynchronizeFilesAsync(
            ApplicationInfo applicationInfo,
            IEnumerable<string> relativePaths,
            IProgress<Percentage> progressResolver, IFileSynchronizationHandler synchronizationHandler)
        {
            var paths = relativePaths.ToArray();
            paths.ForEach(path => this.synchronizingFiles[path] = true);
            try
            {
                for (var index = 0; index < paths.Length; index++)
                {
                    await this.SynchronizeFileAsync(applicationInfo, paths[index], synchronizationHandler);
                    progressResolver.Report(new Percentage(Percentage.MaxValue.Value * (index + 1) / paths.Length));
                }
            }
            finally
            {
                bool removed;
                paths.ForEach(path => this.synchronizingFiles.TryRemove(path, out removed));
            }

            if (synchronizationHandler != null)
            {
                await synchronizationHandler.OnSynchronizeFilesAsync();
            }

            EventHelper.RaiseEvent(this, this.FilesSynchronized, new EventArgs<IEnumerable<string>>(paths));
        }

        private async Task SynchronizeFileAsync(ApplicationInfo applicationInfo, string relativePath, IFileSynchronizationHandler synchronizationHandler)
        {
            var reference = FileSystemReference.Create(relativePath);
            using (var response = await this.ServiceContext.GetExecutor<IApplicationFileSystemServiceContract>()
                .RequestAsync(service => service.GetFile(applicationInfo, relativePath)))
            {
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    synchronizationHandler?.OnRemoteFileNotFound(reference);
                    return;
                }

                await response.EnsureSuccessStatusCode(string.Format("Unable to download {0}", relativePath));
                var remoteContents = await response.Content.ReadAsByteArrayAsync();
                if (synchronizationHandler != null && !IsSameAsLocal(synchronizationHandler, reference, remoteContents))
                {
                    synchronizationHandler.OnFileContentsReceived(reference, new MemoryStream(remoteContents));
                }
            }
        }

        private static bool IsSameAsLocal(IFileSynchronizationHandler synchronizationHandler, FileSystemReference reference, byte[] remoteContents)
        {
            IFileContents localContents;
            if (!synchronizationHandler.TryGetContents(reference, out localContents))
            {
                return false;
            }

            using (var localStream = localContents.OpenRead())
            using (var localCopy = new MemoryStream())
            {
                localStream.CopyTo(localCopy);
                return localCopy.ToArray().SequenceEqual(remoteContents);
            }
        }
    }
}
