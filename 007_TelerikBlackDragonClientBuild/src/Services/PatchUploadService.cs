/*
 * Works out which local source files must be sent for a partial upload of a project the server
 * already holds. It reads the project's file list from the server and splits local files into new
 * ones and ones to compare. It deletes server files that have no local counterpart. It then asks
 * the server in one batch whether each shared file changed, sending the file's upload hash as a
 * cache header. Unchanged files are dropped, and modified plus new files are returned.
 * ServiceContext is dereferenced on every path, while the logger is optional.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.FileSystemService;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.ServerClient;


namespace Telerik.BlackDragon.Client.Build.Services
{
    [Export]
    public class PatchUploadService
    {
        /// <summary>
        /// Stays null until ConfigureLogger is called; Log checks for that.
        /// </summary>
        private ILogger logger;

        [Import]
        public IHttpServiceContext ServiceContext { get; set; }

        public void ConfigureLogger(ILogger logger)
        {
            this.logger = logger;
        }
       
        public async Task<IEnumerable<SourceFile>> PreparePatchUpload(
            ApplicationProjectInfo applicationProjectInfo, 
            IEnumerable<SourceFile> localSourceFiles, 
            string sourceFilesRoot)
        {
            this.Log("Preparing for partial upload...");

            var remoteFiles = await this.GetRemoteFiles(applicationProjectInfo);

            // Holds remote paths; each matched local path is removed, so what remains are
            // server-only files. Example: remote {a, b, c} and local {a, d} give compare [a], new
            // [d] and delete [b, c].
            var filesDictionary = new HashSet<string>(remoteFiles);

            var newSourceFiles = new List<SourceFile>();
            var filesToCompare = new List<SourceFile>();

            foreach (var localFile in localSourceFiles)
            {
                var projectRelativePath = localFile.ProjectRelativePath;
                if (filesDictionary.Contains(projectRelativePath))
                {
                    filesToCompare.Add(localFile);
                }
                else
                {
                    newSourceFiles.Add(localFile);
                }

                // Runs in both branches. If two local files share a path, the second is treated as
                // new because the first already removed it.
                filesDictionary.Remove(projectRelativePath);
            }

            // Snapshots the leftover paths before the set is dropped.
            var filesToDelete = filesDictionary.ToArray();

            // Deletions finish before any status request is built.
            await this.DeleteFiles(applicationProjectInfo, filesToDelete);

            var filesStatus = await this.FilesStatus(
                applicationProjectInfo,
                sourceFilesRoot,
                filesToCompare);

            this.LogStatusForFiles("The following files are not modified and will not be uploaded:",
                     from @file in filesStatus
                     where !@file.IsModifed
                     select @file.SourceFile.ProjectRelativePath);

            var resultFiles = from @file in filesStatus
                              where @file.IsModifed
                              select @file.SourceFile;

            // Modified files come first, then new ones. The query reads the array returned by
            // Task.WhenAll.
            return resultFiles.Concat(newSourceFiles);
        }

        private async Task<IEnumerable<SourceFileStatus>> FilesStatus(
            ApplicationProjectInfo applicationProjectInfo,
            string sourceFilesRoot, 
            IEnumerable<SourceFile> localSourceFiles)
        {
            var batchContext = this.ServiceContext.CreateBatchContext();

            var remoteExecutor = batchContext.GetExecutor<IApplicationFileSystemServiceContract>();

            // ToArray starts every lambda now, before SendBatchAsync. A lazy Select would only run
            // them when Task.WhenAll enumerates, after the batch was sent.
            var tasks = localSourceFiles.Select(async localFile =>
                {
                    var serverPath = Path.Combine(
                        applicationProjectInfo.ProjectName,
                        localFile.ProjectRelativePath);

                    var fileyPath = localFile.GetSourcePath(sourceFilesRoot);
                    // The hash comes from the local file's contents and goes to the server as a
                    // cache header, so the server can compare versions without the file being
                    // uploaded.
                    var hash = HashHelper.ComputeFileUploadHash(fileyPath);

                    var response  = await remoteExecutor.PreviewAsync(
                        serviceContract =>
                        {
                            serviceContract.GetFile(
                                applicationProjectInfo.ToApplicationInfo(),
                                serverPath);
                        },
                        message => message.SetCacheHeader(hash));

                    using (response)
                    {
                        // Only a 304 Not Modified marks a file as unchanged; any other status,
                        // errors included, keeps it for upload.
                        return new SourceFileStatus(localFile, response.StatusCode != HttpStatusCode.NotModified);
                    }
                }
            ).ToArray();

            await batchContext.SendBatchAsync(false);

            return await Task.WhenAll(tasks);
        }

        private async Task DeleteFiles(
            ApplicationProjectInfo applicationProjectInfo, 
            IEnumerable<string> filesToDelete)
        {
            // With nothing to delete, no batch is created or sent.
            if (filesToDelete.Any())
            {
                this.LogStatusForFiles("The following files will be deleted on the server:", filesToDelete);

                var batchContext = this.ServiceContext.CreateBatchContext();

                var remoteExecutor = batchContext.GetExecutor<IApplicationFileSystemServiceContract>();

                // The same ToArray-before-send ordering as in FilesStatus applies here.
                var tasks = filesToDelete.Select(async itemToDelete =>
                             {
                                 var serverPath = Path.Combine(
                                 applicationProjectInfo.ProjectName, itemToDelete);

                                 await remoteExecutor.ExecuteAsync(serviceContract =>
                                 {
                                     serviceContract.Remove(applicationProjectInfo.ToApplicationInfo(), serverPath);
                                 });
                             }).ToArray();

                await batchContext.SendBatchAsync(false);
                await Task.WhenAll(tasks);
            }
        }

        private async Task<IEnumerable<string>> GetRemoteFiles(ApplicationProjectInfo applicationProjectInfo)
        {
            // Fetches the whole application, then picks the project entry whose name matches
            // exactly.
            var solution = await this.ServiceContext.GetExecutor<IApplicationServiceContract>().ExecuteAsync(
                service => service.GetApplication(applicationProjectInfo.ToApplicationInfo()));

            var projectData = solution
                .Items.OfType<ProjectData>()
                .FirstOrDefault(data => data.Name == applicationProjectInfo.ProjectName);

            // A partial upload needs an earlier upload of the project, so a missing project ends
            // the operation.
            if (projectData == null)
            {
                throw new Exception(string.Format(
                    "Cannot find previously uploaded package: {0}",
                    applicationProjectInfo));
            }

            // These paths are later matched against each local file's ProjectRelativePath.
            var filesDictionary = projectData.GetFilePaths();
            return filesDictionary;
        }

        private void LogStatusForFiles(string status, IEnumerable<string> files)
        {
            // Empty lists produce no message, so unchanged-file or deletion notices only appear
            // when there is something to report.
            if(files.Any())
            {
                this.Log(string.Format("{0} : {1}", status, string.Join(", ", files)));
            }
        }

        private void Log(string message)
        {
            if (this.logger != null)
            {
                this.logger.LogMessage(message);
            }
        }

        /// <summary>
        /// Pairs a local file with the server's verdict so the results of the batched requests can
        /// be filtered by modification.
        /// </summary>
        private class SourceFileStatus
        {
            public SourceFile SourceFile { get; private set;}
            public bool IsModifed { get; private set;}

            public SourceFileStatus(SourceFile sourceFile, bool isModifed)
            {
                this.SourceFile = sourceFile;
                this.IsModifed = isModifed;
            }
        }
    }
}
