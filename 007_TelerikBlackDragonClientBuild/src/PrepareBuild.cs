/*
 * Packages project files into a zip for upload. It deletes the previous ProjectName.zip under
 * ProjectDir/OutputPath and removes duplicate input items by resolved path. The remaining files go
 * through a filter built for the project directory and configuration, and for incremental builds
 * PatchUploadService narrows them to a patch. Whatever is left is compressed with the requested
 * compression type. IsIncrementalBuildOverride reports whether incremental mode was kept or
 * dropped after a failed patch preparation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Build.Framework;
using Telerik.BlackDragon.Client.Build.Services;
using Telerik.BlackDragon.Client.SelnoRex.Core;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Filtering;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.IO;
using ServerProjectService = Telerik.BlackDragon.Common.Data.ServerProjectService;

namespace Telerik.BlackDragon.Client.Build
{
    using System.ComponentModel.Composition;

    public class PrepareBuild : CloudTaskBase
    {
		public PrepareBuild()
		{
		}
		
        [Required]
        public ITaskItem[] InputFiles { get; set; }

        [Required]
        public string ProjectDir { get; set; }

        [Required]
        public string ProjectName { get; set; }

        [Required]
        public string OutputPath { get; set; }

        [Required]
        public string CompressionType { get; set; }

        [Required]
        public string ProjectConfiguration { get; set; }

        [Required]
        public string ProjectGuid { get; set; }

        [Required]
        public bool IsIncrementalBuild { get; set; }

        /// <summary>
        /// Set to the zip path whether or not a zip was written; when the upload list is empty, no
        /// file exists at this path.
        /// </summary>
        [Output]
        public string OutputFile { get; private set; }
        
        /// <summary>
        /// Starts as IsIncrementalBuild and is cleared when patch preparation fails, so later steps
        /// know a complete file list was packaged.
        /// </summary>
        [Output]
        public bool IsIncrementalBuildOverride { get; private set; }

        [Import]
        public IBuildPackageFilesFilterFactory BuildPackageFilesFilterFactory { get; set; }

        [Import]
        public PatchUploadService PatchUploadService { get; set; }

        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        protected override bool ExecuteAfterCheckingIdentity()
        {
            this.IsIncrementalBuildOverride = IsIncrementalBuild;

            // Path.Combine returns OutputPath unchanged when it is rooted; otherwise the path is
            // resolved under ProjectDir.
            var outputPath = Path.Combine(ProjectDir, OutputPath);
            var zipFileName = string.Format("{0}.zip", ProjectName);
            var outputFilePath = Path.Combine(outputPath, zipFileName);
            // Deleting first keeps a zip from an earlier run from remaining at OutputFile when
            // this run compresses nothing.
            CleanPreviousBuild(outputFilePath);

            var sourceFiles = GetFilteredSourceFiles();

            // Result blocks on the asynchronous patch preparation; its errors are caught inside
            // GetFilesToUpload, not here.
            var filesToUpload = GetFilesToUpload(sourceFiles).Result;

            if (filesToUpload.Any())
            {
                var compressor = new CompressionService(Logger, FileSystemHelper);

                compressor.CompressFiles(filesToUpload, ProjectDir, outputFilePath, Compression.GetCompression(this.CompressionType));
            }

            OutputFile = outputFilePath;

            return true;
        }

        private void CleanPreviousBuild(string outputPath)
        {
            FileSystemHelper.Delete(outputPath);
        }

        /// <summary>
        /// Non-incremental builds return the filtered files unchanged. On SolutionNotFoundException
        /// or any other error, the full list is kept, the reason is logged and
        /// IsIncrementalBuildOverride is set to false, so the run falls back to a complete upload.
        /// </summary>
        private async System.Threading.Tasks.Task<IEnumerable<SourceFile>> GetFilesToUpload(IEnumerable<SourceFile> sourceFiles)
        {
            var result = sourceFiles;

            if (IsIncrementalBuild)
            {
                var message = string.Empty;

                try
                {
                    var projectInfo = ProjectInfoCreator.FromProjectName(ProjectName, ProjectGuid, null); 

                    // The patch service is pointed at this task's logger before each preparation
                    // call.
                    this.PatchUploadService.ConfigureLogger(this.Logger);
                    result = await this.PatchUploadService.PreparePatchUpload(projectInfo, sourceFiles, ProjectDir);
                }
                catch (ServerProjectService.SolutionNotFoundException)
                {
                    message = "Cannot find previously uploaded package";
                }
                catch (Exception ex)
                {
                    message = string.Format("Cannot prepare partial upload: {0}", ex.Message);
                }

                if (!string.IsNullOrEmpty(message))
                {
                    this.Logger.LogMessage(message);
                    this.Logger.LogMessage("Switching to complete upload...");

                    this.IsIncrementalBuildOverride = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the filter synchronously from the project directory and configuration, then maps
        /// each input item to a SourceFile. Items that resolve to the same FileSystemReference keep
        /// only the first; for example, two items naming the same file give one entry. References
        /// removed by the filter are logged as ignored. The survivors are mapped back to their
        /// SourceFile in the order the filter returns them.
        /// </summary>
        private SourceFile[] GetFilteredSourceFiles()
        {
            var filesFilter = BuildPackageFilesFilterFactory.Create(FileSystemReference.FromPath(ProjectDir), ProjectConfiguration).Result;

            var items = InputFiles.Select(i => new SourceFile(i));

            // Avoid already reference paths
            var fileReferenceToSourceFileMap = new Dictionary<FileSystemReference, SourceFile>();
            foreach (var sourceFile in items)
            {
                var fileSystemReference = FileSystemReference.FromPath(sourceFile.GetSourcePath(ProjectDir));

                if (!fileReferenceToSourceFileMap.ContainsKey(fileSystemReference))
                {
                    fileReferenceToSourceFileMap.Add(fileSystemReference, sourceFile);
                }
            }

            var fileSystemReferences = fileReferenceToSourceFileMap.Keys.ToArray();
            var files = filesFilter.Apply(fileSystemReferences);

            LogIgnoredFiles(fileSystemReferences.Except(files));

            // Each reference the filter returns is looked up in the map built above; the indexer
            // throws KeyNotFoundException for a reference that is not a key.
            return files.Select((FileSystemReference path) => fileReferenceToSourceFileMap[path]).ToArray();
        }

        private void LogIgnoredFiles(IEnumerable<FileSystemReference> filtered)
        {
            foreach (var fileSystemReference in filtered)
            {
                this.Logger.LogHighPriority(string.Format("Ignored: {0}", fileSystemReference.Path));
            }
        }
    }
}
