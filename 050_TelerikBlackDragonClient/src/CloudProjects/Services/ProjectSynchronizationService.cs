/*
 * Downloads remote cloud changes into a linked local project. Synchronize checks that the project
 * is linked and idle, and confirms that its app still exists in the cloud. It also reports any
 * failure to the user and to the log. SynchronizeCore marks the project as busy and finds the
 * remote project by GUID. It then collects the union of local and remote relative file paths and
 * passes them to the file synchronization service, together with a progress reporter and a handler
 * built for this project.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.VisualStudioTools.Project;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Properties;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Services;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.CloudProjects.Services
{
    /// <summary>
    /// Exported under the interface. Its imports are filled by composition before any method is
    /// called.
    /// </summary>
    [Export(typeof(IProjectSynchronizationService))]
    public class ProjectSynchronizationService : IProjectSynchronizationService
    {
        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        [Import]
        public IFileSynchronizationService FileSynchronizationService { get; set; }

        [Import]
        public IMessageDisplayService MessageDisplayService { get; set; }

        [Import]
        public ICloudProjectsService CloudProjectsService { get; set; }

        [Import]
        public IProgressMonitor ProgressMonitor { get; set; }

        [Import]
        public IProgressDialogService ProgressDialogService { get; set; }

        [Import]
        public FileSynchronizationHandlerFactory FileSynchronizationHandlerFactory { get; set; }

        /// <summary>
        /// Perform a one-way synchronization. Download remote changes into the <paramref name="project"/>.
        /// </summary>
        public async Task Synchronize(WelmelinProjectNode project)
        {
            // When the project is unlinked, already marked as synchronized or already
            // synchronizing, the method returns without showing any message.
            if(project.IsLinkedWithCloud() && !project.IsSynchronized && !project.IsSynchronizing)
            {
                this.Logger.LogMessage("Found app id configured: " + project.RemoteProjectInfo.AppId);

                var applications = await this.CloudProjectsService.GetCloudApplicationsAsync();
                // Only the application id is compared. If no app matches, the value is null, and
                // the else branch tells the user.
                var cloudApplication = applications.FirstOrDefault(application => application.Id == project.RemoteProjectInfo.AppId);


                if (cloudApplication != null)
                {
                    // Exceptions from SynchronizeCore are shown to the user and logged instead of
                    // being passed on, so the returned task still completes normally. This
                    // includes the error it throws when no remote project has this project's GUID.
                    try
                    {
                        this.Logger.LogMessage(string.Format("Found the cloud app with id {0} : {1}", project.RemoteProjectInfo.AppId, cloudApplication.Name));
                        await this.SynchronizeCore(project);
                    }
                    catch (Exception ex)
                    {
                        this.MessageDisplayService.ShowErrorMessage(ex.Message, "Error has occurred durring the synchronization");
                        this.Logger.LogException(ex);
                    }
                }
                else
                {
                    // app not found in the cloud
                    this.MessageDisplayService.ShowMessage(Resources.MissingRemoteAppMessage, "Cannot find your cloud app");
                    this.Logger.LogMessage(string.Format("Unable to find the cloud app with id {0}", project.RemoteProjectInfo.AppId));
                }
            }
        }

        private async Task SynchronizeCore(WelmelinProjectNode project)
        {
            this.Logger.LogMessage("Starting the files synchronization ...");

            // The progress task is disposed when the using block ends, which is after the file
            // synchronization has been awaited or has failed.
            using (var synchronizationProgress = this.ProgressMonitor.BeginTask("Synchronizing with Cloud"))
            {
                try
                {
                    // The flag is set before the first await and cleared in the finally block.
                    // Without the finally, a failed run would leave the project marked busy, and
                    // Synchronize would skip it from then on.
                    project.IsSynchronizing = true;

                    var remoteApplicationInfo = project.GetRemoteApplicationInfo();
                    var remoteProjectData = await this.CloudProjectsService.GetAppBuilderProjectData(remoteApplicationInfo, project);
                    if (remoteProjectData != null)
                    {
                        // The remote location and name are copied onto the project from the
                        // matched remote data.
                        project.RemoteRelativePath = remoteProjectData.RelativePath;
                        project.RemoteProjectName = remoteProjectData.Name;

                        var filesForSynchronization = this.GetFilesForSynchronization(project, remoteProjectData);
                        // ToArray evaluates the paths once, so the list written to the log is the
                        // same list sent to the service.
                        var filesForSynchronizationAbsolutePaths = filesForSynchronization.Select(path => project.ResolveRelativePathToRemotePath(path)).ToArray();
                        this.Logger.LogMessage(String.Format("Files for synchronization: {0}", String.Join(", ", filesForSynchronizationAbsolutePaths)));
                        var synchronizationHandler = this.FileSynchronizationHandlerFactory.Create(project);
                        // The dialog shows the same progress task whose IProgress adapter the
                        // service reports into.
                        this.ProgressDialogService.ShowDialog(synchronizationProgress);
                        await this.FileSynchronizationService.SynchronizeFilesAsync(
                            remoteApplicationInfo,
                            filesForSynchronizationAbsolutePaths,
                            synchronizationProgress.AsIProgress(),
                            synchronizationHandler);
                    }
                    else
                    {
                        // A null result means no remote project carried this project's GUID. The
                        // exception is caught and shown by Synchronize.
                        throw new Exception(Resources.ConnectWithCloudDifferentGuidError);
                    }
                }
                finally
                {
                    project.IsSynchronizing = false;
                }
            }
        }

        /// <summary>
        /// Files for synchronization are both changed files (local or remote) or newly added files.
        /// </summary>
        private IEnumerable<string> GetFilesForSynchronization(WelmelinProjectNode project, ProjectData remoteProjectData)
        {
            var localFiles = this.GetLocalFiles(project);
            var remoteFiles = remoteProjectData.GetFilePaths();
            // Union removes duplicates by ordinal string equality. For example, local {a.js, b.js}
            // and remote {b.js, c.js} give a.js, b.js, c.js, so a file that exists on only one
            // side is still included.
            return localFiles.Union(remoteFiles);
        }

        private IEnumerable<string> GetLocalFiles(WelmelinProjectNode project)
        {
            var root = FileSystemReference.CreateDirectory(project.ProjectFolder);
            // Only visible file nodes that are project members are included. Hidden nodes and
            // non-member items are never synchronized.
            return project.AllNodes.OfType<FileNode>()
                .Where(node => node.IsVisible)
                .Where(node => !node.IsNonMemberItem)
                .Select(c => FileSystemReference.FromPath(c.Url).CreateRelativePath(root).TrimEnd(Path.DirectorySeparatorChar));
        }
    }
}
