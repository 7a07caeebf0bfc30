/*
 * Collects the differences between server and local copies of a cloud project's files during a
 * synchronization and lets the user resolve them in a dialog. For each file, the synchronizer
 * calls OnFileContentsReceived or OnRemoteFileNotFound. Received contents go into a per-sync
 * temporary directory, and each call records a FileDifference. OnSynchronizeFilesAsync then either
 * marks the project synchronized or posts the resolution dialog, whose view model calls back into
 * the Show and Take methods; taking a version copies the file one way and drops that difference.
 * Closing the dialog resets all state: differences, opened editor windows, the temp directory and
 * event subscriptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.CloudProjects.Views;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Properties;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.IO;
using Microsoft.VisualStudioTools.Project;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.IO;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Tasks;
using EnvDTE;

namespace Telerik.BlackDragon.Client.CloudProjects
{
    public class ProjectFileSynchronizationHandler : IFileSynchronizationHandler, IFileResolutionService
    {
        /// <summary>
        /// Pending differences, added, removed, cleared and snapshotted under objectLock. Being a
        /// set, a FileDifference equal to one already present is not stored twice. Whether it is
        /// empty decides if the dialog opens and if closing is cancelled.
        /// </summary>
        private readonly HashSet<FileDifference> allFileDifferences;
        private readonly WelmelinProjectNode projectNode;
        private readonly object objectLock;
        private readonly IList<Window> activeViews;
        /// <summary>
        /// Set only while the resolution dialog is open; cleared in OnResolveDialogClosed.
        /// </summary>
        private FileResolutionDialog fileResolutionDialog;
        /// <summary>
        /// Created lazily for the first received file and deleted and nulled when the dialog
        /// closes, so every sync gets a fresh random directory.
        /// </summary>
        private FileSystemReference tempDirectory;

        /// <summary>
        /// The imported services are not set by the constructor and stay null until composition
        /// fills them; every file-system, dialog, storage and logging call depends on that.
        /// </summary>
        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        [Import]
        public IDialogService DialogService { get; set; }

        [Import]
        public SynchronizationContext SynchronizationContext { get; set; }

        [Import]
        public IServerStorage ServerStorage { get; set; }

        [Import]
        public IMessageDisplayService MessageDisplayService { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        public ProjectFileSynchronizationHandler(WelmelinProjectNode projectNode)
        {
            this.allFileDifferences = new HashSet<FileDifference>();
            this.projectNode = projectNode;

            this.objectLock = new object();
            this.activeViews = new List<Window>();
        }

        /// <summary>
        /// Opens the local file in an editor and records the window so OnResolveDialogClosed can
        /// close it. Failures are logged, not thrown.
        /// </summary>
        public void ShowClientContents(FileDifference fileReference)
        {
            this.ExecuteAndLogException(() =>
            {
                var window = ((ProjectNode)this.projectNode).OpenItem(fileReference.LocalFileReference.Path, true);
                activeViews.Add(window);
            });
        }

        /// <summary>
        /// Opens the cached server copy from the temp directory. Differences created by
        /// OnRemoteFileNotFound carry no cached reference.
        /// </summary>
        public void ShowServerContents(FileDifference fileReference)
        {
            this.ExecuteAndLogException(() =>
            {
                var window = ((ProjectNode)this.projectNode).OpenItem(fileReference.CachedRemoteFileReference.Path, true);
                activeViews.Add(window);
            });
        }

        /// <summary>
        /// Starts one upload per difference without awaiting, so this returns before any upload
        /// finishes. Each failure is logged separately, and a failed file keeps its difference
        /// because removal follows the await.
        /// </summary>
        public void TakeClientVersion(IEnumerable<FileDifference> fileReferences)
        {
            foreach (var fileDifference in fileReferences)
            {
                this.ExecuteAsyncAndLogException(() =>
                     this.TakeClientVersion(fileDifference));
            }
        }

        /// <summary>
        /// Starts each local write without awaiting. A failing file is logged and its difference
        /// stays pending.
        /// </summary>
        public void TakeServerVersion(IEnumerable<FileDifference> fileReferences)
        {
            foreach (var fileDifference in fileReferences)
            {
                this.ExecuteAsyncAndLogException(() =>
                    this.TakeServerVersion(fileDifference));
            }
        }

        /// <summary>
        /// Returns an array copy so callers can enumerate it while concurrent take operations
        /// remove entries.
        /// </summary>
        public IEnumerable<FileDifference> GetFileDifferences()
        {
            IEnumerable<FileDifference> differences;
            lock (this.objectLock)
            {
                differences = this.allFileDifferences.ToArray();
            }

            return differences;
        }

        /// <summary>
        /// The server contents are first saved under the temp mirror path. The kind is then chosen
        /// by the local file: if it exists the difference is Modified, otherwise RemoteVersioOnly.
        /// Both kinds keep the cached copy for TakeServerVersion.
        /// </summary>
        public void OnFileContentsReceived(FileSystemReference fileReference, Stream contentStream)
        {
            var localPath = this.projectNode.ResolveLocalFile(fileReference);
            var temporaryReference = this.ResolveTempLocation(fileReference);

            this.FileSystemHelper.Save(temporaryReference.Path, contentStream);

            FileDifference fileDifference;
            if (this.FileSystemHelper.FileExists(localPath))
            {
                fileDifference = new FileDifference
                {
                    RemoteFileReference = fileReference,
                    LocalFileReference = FileSystemReference.FromPath(localPath),
                    CachedRemoteFileReference = temporaryReference,
                    DifferenceType = DifferenceType.Modified
                };
            }
            else
            {
                fileDifference = new FileDifference
                {
                    RemoteFileReference = fileReference,
                    LocalFileReference = FileSystemReference.FromPath(localPath),
                    CachedRemoteFileReference = temporaryReference,
                    DifferenceType = DifferenceType.RemoteVersioOnly,
                };
            }
            
            this.AddFileDifference(fileDifference);
        }

        /// <summary>
        /// The server lacks the file, so the difference is LocalVersionOnly with no cached remote
        /// reference.
        /// </summary>
        public void OnRemoteFileNotFound(FileSystemReference fileReference)
        {
            var fileDifference = new FileDifference
            {
                RemoteFileReference = fileReference,
                LocalFileReference = FileSystemReference.FromPath(this.projectNode.ResolveLocalFile(fileReference)),
                DifferenceType = DifferenceType.LocalVersionOnly
            };
            this.AddFileDifference(fileDifference);
        }

        /// <summary>
        /// Answers only from the local disk: true with contents when the resolved local file
        /// exists, otherwise false with null.
        /// </summary>
        public bool TryGetContents(FileSystemReference reference, out IFileContents contents)
        {
            contents = null;
            var localPath = this.projectNode.ResolveLocalFile(reference);
            if (FileSystemHelper.FileExists(localPath))
            {
                contents = new LocalFileContents(localPath);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Always returns an already completed task; the dialog is opened later through the
        /// synchronization context. When no differences exist, the project is marked synchronized
        /// at once instead.
        /// </summary>
        public Task OnSynchronizeFilesAsync()
        {
            if (this.allFileDifferences.Any())
            {
                this.LogDifferencesStatus("Conflicts", this.allFileDifferences);

                SynchronizationContext.Post(() =>
                {
                    this.DialogService.Show<FileResolutionDialog>((dialog) =>
                    {
                        // The dialog is kept so ShowWarning can close it and OnResolveDialogClosed
                        // can detach both handlers.
                        fileResolutionDialog = dialog;
                        fileResolutionDialog.ViewModel.Init(this);
                        fileResolutionDialog.Closed += OnResolveDialogClosed;
                        fileResolutionDialog.Closing += OnResolveDialogClosing;
                    }, "MainWindow");
                });
            }
            else
            {
                this.FinishSynchronization();
            }

            return TaskHelpers.Completed();
        }

        private void OnResolveDialogClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing is cancelled whenever differences remain; the warning is shown without
            // awaiting, and a Yes answer detaches this handler and calls Close again, so the
            // dialog closes with the remaining differences.
            if (this.allFileDifferences.Any())
            {
                this.ShowWarning();
                e.Cancel = true;
            }
        }

        /// <summary>
        /// A No answer leaves the dialog open. On Yes the Closing handler is removed before Close
        /// so the repeated close is not cancelled by the same check.
        /// </summary>
        private async Task ShowWarning()
        {
            var result = await this.MessageDisplayService.ShowMessage(Resources.UnresolvedConflictsMessage, Resources.UnresolvedConflictsCaption, MessageBoxButton.YesNo, NotificationImage.Exclamation);
            if(result == MessageBoxResult.Yes)
            {
                this.fileResolutionDialog.Closing -= OnResolveDialogClosing;
                this.fileResolutionDialog.Close();
            }
        }

        /// <summary>
        /// Uploads the local file to the server only when it still exists. The difference is
        /// removed either way, unless the upload throws.
        /// </summary>
        private async Task TakeClientVersion(FileDifference fileDifference)
        {
            var localPath = fileDifference.LocalFileReference.Path;
            if (this.FileSystemHelper.FileExists(localPath))
            {
                var localFileContents = new LocalFileContents(localPath);
                var remoteApplicationInfo = this.projectNode.GetRemoteApplicationInfo();
                await this.ServerStorage.Save(remoteApplicationInfo, fileDifference.RemoteFileReference, localFileContents);
            }

            this.RemoveFileDifference(fileDifference);
        }

        /// <summary>
        /// Writes the cached server copy to the local path and adds it to the project. If either
        /// step throws, the difference stays pending.
        /// </summary>
        private async Task TakeServerVersion(FileDifference fileDifference)
        {
            var fileContent = FileContents.FromFilePath(fileDifference.CachedRemoteFileReference.Path);
            await this.projectNode.WriteFileAsync(fileDifference.LocalFileReference, fileContent);
            this.projectNode.AddFileToProject(fileDifference.LocalFileReference);

            this.RemoveFileDifference(fileDifference);
        }

        private void AddFileDifference(FileDifference fileDifference)
        {
            lock (this.objectLock)
            {
                this.allFileDifferences.Add(fileDifference);
            }
        }

        private void RemoveFileDifference(FileDifference fileDifference)
        {
            lock (this.objectLock)
            {
                this.allFileDifferences.Remove(fileDifference);
            }
        }

        private void ClearFileDifferences()
        {
            lock (this.objectLock)
            {
                this.allFileDifferences.Clear();
            }
        }

        /// <summary>
        /// Maps a server reference to the same relative path under the single random directory for
        /// this sync.
        /// </summary>
        private FileSystemReference ResolveTempLocation(FileSystemReference fileReference)
        {
            if (this.tempDirectory == null)
            {
                var directoryName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                this.tempDirectory = FileSystemReference.CreateDirectory(directoryName);
            }

            return this.tempDirectory.CreateCombinedPath(fileReference);
        }

        /// <summary>
        /// Finishing marks the project synchronized even if conflicts remain, which are only
        /// logged. Windows showing temp copies are closed before the temp directory is deleted.
        /// </summary>
        private void OnResolveDialogClosed(object sender, EventArgs<bool?> e)
        {
            if (this.allFileDifferences.Any())
            {
                this.LogDifferencesStatus("Unresolved conflicts", this.allFileDifferences);
            }
            
            this.FinishSynchronization();
            this.ClearFileDifferences();
            this.CloseActiveViews();
            this.CleanupTempDirectory();
            if(this.fileResolutionDialog != null)
            {
                this.fileResolutionDialog.Closed -= OnResolveDialogClosed;
                this.fileResolutionDialog.Closing -= OnResolveDialogClosing;
                this.fileResolutionDialog = null;
            }
        }

        private void LogDifferencesStatus(string message, IEnumerable<FileDifference> fileDifferences)
        {
            // Each difference appears through its string conversion, separated by commas.
            var differences = string.Join(", ", fileDifferences);
            var status = string.Format("{0}: {1}", message, differences);
            this.Logger.LogMessage(status);
        }

        private void CloseActiveViews()
        {
            // The list is copied before closing each window. vsSaveChangesNo discards any edits
            // made in the compare windows.
            var views = this.activeViews.ToArray();
            views.ForEach(view => view.Close(vsSaveChanges.vsSaveChangesNo));

            this.activeViews.Clear();
        }

        private void CleanupTempDirectory()
        {
            if (this.tempDirectory != null)
            {
                this.FileSystemHelper.Delete(tempDirectory.Path);
                this.tempDirectory = null;
            }
        }

        /// <summary>
        /// Called both when no differences were found and when the resolution dialog closes.
        /// </summary>
        private void FinishSynchronization()
        {
            this.projectNode.IsSynchronized = true;
            this.Logger.LogMessage("Files synchronization completed successfully");
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "This method is called in the UI thread, so crashing the application is not good.")]
        private void ExecuteAndLogException(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                this.Logger.LogException(exception);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "This method is called in the UI thread, so crashing the application is not good.")]
        private async Task ExecuteAsyncAndLogException(Func<Task> action)
        {
            try
            {
                await action();
            }
            catch (Exception exception)
            {
                this.Logger.LogException(exception);
            }
        }
    }
}
