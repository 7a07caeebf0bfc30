/*
 * Downloads package archives, extracts them into a project folder and brings the project's file
 * list in line with the result. ImportRemotePackageAsync saves the download to a temp file, opens
 * it with SharpCompress and hands it to ImportPackageAsync. ImportPluginAsync looks for plugin.xml
 * and uses its folder as the filter path. ImportPackageAsync records what the folder already
 * holds, checks those files out, extracts the entries on a worker thread, then adds the new files
 * to the project and, in ReplaceExisting mode, removes stale ones. Extraction rejects any entry
 * that would resolve outside the destination folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SharpCompress.Archives;
using Telerik.BlackDragon.Client.Extensions;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Mobile.PackageManager
{
    [Export(typeof(IPackagesService))]
    public class PackagesService : IPackagesService
    {
        [Import]
        public IRemoteFileHelper RemoteFileHelper { get; set; }
        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }
        [Import]
        public ISourceControlService SourceControlService { get; set; }
        [Import]
        public IProgressMonitor ProgressMonitor { get; set; }
        [Import]
        public ILogger Logger { get; set; }

        /// <summary>
        /// The three-argument call resolves to the PackagesServiceExtensions overload, so a remote
        /// package is always imported in ReplaceExisting mode with a null filter path.
        /// </summary>
        public async Task ImportRemotePackageAsync(WelmelinProjectNode projectNode, Uri downloadUri, string destinationPath)
        {
            var tempFilePath = Path.GetTempFileName();

            try
            {
                await RemoteFileHelper.DownloadFileAsync(downloadUri, tempFilePath);

                using (var archivePackage = ArchiveFactory.Open(tempFilePath))
                {
                    await this.ImportPackageAsync(projectNode, archivePackage, destinationPath);
                }
            }
            finally
            {
                // The archive's using block sits inside the try, so the archive is closed before
                // the temp file is deleted. The delete also runs when the download, opening or
                // import throws.
                FileSystemHelper.Delete(tempFilePath);
            }
        }

        public Task ImportPluginAsync(WelmelinProjectNode projectNode, IArchive archivePackage, string destinationPath)
        {
            // A missing plugin.xml throws before anything is written to the project. An empty
            // string from GetDirectoryName, which happens when plugin.xml sits at the archive
            // root, is passed on as the filter path.
            var pluginDetailsFileEntry = archivePackage.GetFileEntry("plugin.xml");

            if (pluginDetailsFileEntry == null)
            {
                throw new InvalidOperationException("Invalid plugin.");
            }

            var filePath = pluginDetailsFileEntry.GetFilePath();
            var startPath = Path.GetDirectoryName(filePath);

            return this.ImportPackageAsync(projectNode, archivePackage, startPath, destinationPath, ImportMode.ReplaceExisting);
        }

        /// <summary>
        /// The destination is combined with the project's working directory. It is created if
        /// missing and added to the project before anything is unpacked.
        /// </summary>
        public async Task ImportPackageAsync(WelmelinProjectNode projectNode, IArchive archivePackage,
            string filterPath, string destinationPath, ImportMode importMode)
        {
            var rootPath = projectNode.GetWorkingDirectory();
            var fullPath = Path.Combine(rootPath, destinationPath);

            this.FileSystemHelper.EnsureDirectoryExists(fullPath);
            projectNode.AddDirectory(fullPath);

            // The snapshot is taken before extraction, so it holds only files that existed
            // beforehand. Both later Except calls compare against it with exact string equality,
            // and Except also drops duplicates.
            var existingProjectContent = this.FileSystemHelper.EnumerateAllFiles(fullPath).ToArray();
            this.SourceControlService.BulkCheckoutSafe(existingProjectContent);

            IEnumerable<string> unzipped;

            using (var bulkEditContext = projectNode.GetBulkEditContext())
            {
                // Extraction runs inside the bulk edit context, and each written file is
                // registered with it before the context is disposed.
                unzipped = await this.UnpackArchiveAsync(archivePackage, filterPath, fullPath);

                unzipped.ForEach(bulkEditContext.RegisterFileChange);
            }

            // Any other mode keeps files that the archive did not supply. Both modes add files
            // that are new.
            if (importMode == ImportMode.ReplaceExisting)
            {
                // remove the deleted or conditionally added files
                foreach (var toRemove in existingProjectContent.Except(unzipped))
                {
                    projectNode.RemoveItem(toRemove);
                }

                // remove empty folders
                var allFolders = this.FileSystemHelper.EnumerateAllDirectories(fullPath);
                // The directory list is reversed, so folders listed later are tried first. Where
                // is lazy, so IsDirectoryEmpty is tested as the loop reaches each folder, after
                // the folders before it have been handled.
                var emptyFolders = allFolders.Reverse().Where(s => this.FileSystemHelper.IsDirectoryEmpty(s));

                foreach (var folderPath in emptyFolders)
                {
                    var path = folderPath + Path.DirectorySeparatorChar;

                    // A folder that cannot be removed is logged and skipped, so the rest of the
                    // import still finishes.
                    try
                    {
                        projectNode.RemoveItem(path);
                    }
                    catch (Exception exception)
                    {
                        this.Logger.LogSilently(exception);
                    }
                }
            }

            // add the new file references
            foreach (var toAdd in unzipped.Except(existingProjectContent))
            {
                projectNode.AddItem(toAdd);
            }
        }

        private Task<IEnumerable<string>> UnpackArchiveAsync(IArchive archivePackage, string filterPath,
          string destinationPath)
        {
            // Writing the files happens on a thread-pool thread through Task.Run, so the awaiting
            // caller is not blocked while entries are written.
            return Task.Run(() => this.UnpackArchiveCore(archivePackage, filterPath, destinationPath));
        }

        private IEnumerable<string> UnpackArchiveCore(IArchive archivePackage, string filterPath,
            string destinationPath)
        {
            var all = new List<string>();

            using (var task = this.ProgressMonitor.BeginDeterminateTask("Extracting"))
            {
                var archiveEntries = archivePackage.GetFileEntries(filterPath);

                // The entry sequence is enumerated twice, once here for the total and once in the
                // loop. The adapted progress reporter is told 1, 2, … up to count as each file is
                // written.
                int count = archiveEntries.Count();
                var progress = task.AsIProgress().Adapt(count);

                int current = 0;
                foreach (var entry in archiveEntries)
                {
                    var entryPath = entry.GetFilePath(filterPath, destinationPath);

                    // An entry is checked before its folder is created or its file is written. If
                    // one entry fails, the whole extraction throws, and entries written before it
                    // stay on disk.
                    if (!IsPathInsideFolder(entryPath, destinationPath))
                    {
                        throw new InvalidOperationException("Invalid package entry path.");
                    }

                    this.FileSystemHelper.EnsureDirectoryExists(Path.GetDirectoryName(entryPath));

                    entry.WriteToFile(entryPath);

                    all.Add(entryPath);
                    progress.Report(++current);
                }
            }

            return all.AsReadOnly();
        }

        /// <summary>
        /// Both paths are resolved to absolute form, which removes any "..". The folder always gets
        /// a trailing separator before the case-insensitive prefix test. For example, folder
        /// C:\p\kendo becomes C:\p\kendo\, so C:\p\kendo\js\a.js passes while C:\p\kendoX\a.js and
        /// C:\p\kendo\..\b.js fail. A null or empty folder means the current directory.
        /// </summary>
        private static bool IsPathInsideFolder(string path, string folder)
        {
            var folderFullPath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!folderFullPath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                folderFullPath += Path.DirectorySeparatorChar;
            }

            var fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(folderFullPath, StringComparison.OrdinalIgnoreCase);
        }
    }
}
