/*
 * Keeps a live-sync registry in step with the project registry and answers storage sync requests.
 * Once imports are satisfied, it listens for project registration and unregistration and for sync
 * requests from the storage service. Each registered project gets a LiveSyncContext keyed by its
 * project folder, with a file filter built asynchronously. The context is rebuilt whenever the
 * project's IsSynchronized flag changes. A sync request sends the member files of every registered
 * project to the storage service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.VisualStudioTools.Project;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Mobile.Services;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Mobile.Controllers
{
	internal class MobileProjectLiveSyncController : IController, IPartImportsSatisfiedNotification
	{
		#region Properties

		[Import]
		public ILiveSyncRegistry LiveSyncRegistry { get; set; }

		[Import]
		public ILiveSyncFilesFilterFactory LiveSyncFilesFilterFactory { get; set; }

		[Import]
		public IWelmelinProjectRegistry ProjectRegistry { get; set; }

		[Import]
		public IMobileDevicesStorageService StorageService { get; set; }

		#endregion

		#region IPartImportsSatisfiedNotification

		public void OnImportsSatisfied()
		{
			// These subscriptions need the imports to be set, which is why they are made here and
			// not in a constructor.
			this.ProjectRegistry.Registered += this.OnProjectRegistered;
			this.ProjectRegistry.Unregistered += this.OnProjectUnregistered;

			this.StorageService.SynchronizeRequested += this.OnSynchronizeRequested;
		}

		#endregion

		#region Methods

		private void OnProjectRegistered(object sender, EventArgs<WelmelinProjectNode> eventArgs)
		{
			var projectNode = eventArgs.Value;
			// Not awaited: the context reaches the registry only after the filter has been built,
			// and faults in the returned task are not observed here.
			this.RegisterLiveSyncContextAsync(projectNode);

			// Each flag change re-creates the context through RefreshLiveSyncContextAsync.
			projectNode.IsSynchronizedChanged += OnProjectNodeIsSynchronizedChanged;
		}

        private void OnProjectUnregistered(object sender, EventArgs<WelmelinProjectNode> eventArgs)
		{
			var projectNode = eventArgs.Value;
            this.UnregisterLiveSyncContext(projectNode);

			// Detaching stops an unregistered node from re-registering itself on a later flag
			// change.
			projectNode.IsSynchronizedChanged -= this.OnProjectNodeIsSynchronizedChanged;
		}

		private void OnSynchronizeRequested(object sender, RemoteStorageEventArgs eventArgs)
		{
			// The returned task is dropped, so this handler does not wait for the upload or see
			// its failures.
			this.SynchronizeFilesAsync(eventArgs.MobileApplication);
		}

        private void OnProjectNodeIsSynchronizedChanged(object sender, EventArgs e)
        {
            this.RefreshLiveSyncContextAsync((WelmelinProjectNode) sender);
        }

        private async Task RegisterLiveSyncContextAsync(WelmelinProjectNode projectNode)
        {
            IProjectMetadata projectMetadata = projectNode.Metadata;
            ApplicationProjectInfo projectInfo = projectNode.ToProjectInfo();

            var projectFile = FileSystemReference.CreateDirectory(projectNode.ProjectFolder);
            var liveSyncContext = new LiveSyncContext(projectInfo, projectMetadata, projectFile);

            // The filter is awaited before registration, so a context never reaches the registry
            // without its FileFilter.
            var filter = await this.LiveSyncFilesFilterFactory.Create(projectFile).OnDefaultScheduler();
            // The lambda captures the filter built for this folder, so it is replaced only when a
            // fresh context is built.
            liveSyncContext.FileFilter = (fileReference) => filter.IsMatch(fileReference);

            this.LiveSyncRegistry.Register(liveSyncContext);
        }

        private void UnregisterLiveSyncContext(WelmelinProjectNode projectNode)
        {
            var projectFile = FileSystemReference.CreateDirectory(projectNode.ProjectFolder);
            // Lookup is by folder reference, so it finds nothing if the asynchronous registration
            // has not finished yet.
            var liveSyncContext = this.LiveSyncRegistry.GetLiveSyncContext(projectFile);

			// Unregistering a project with no context is a no-op.
			if (liveSyncContext != null)
			{
				this.LiveSyncRegistry.Unregister(liveSyncContext);
			}
        }

        private async Task RefreshLiveSyncContextAsync(WelmelinProjectNode projectNode)
		{
            // Refresh is remove then add. A new context with a new filter replaces the old one,
            // and for a short time the folder has no context.
            this.UnregisterLiveSyncContext(projectNode);
            await this.RegisterLiveSyncContextAsync(projectNode);
		}

		private Task SynchronizeFilesAsync(IMobileApplication mobileApplication)
		{
			var fileReferences = this.GetFilesForSynchronize();
			var synchronizeTask = this.StorageService.SynchronizeFilesAsync(mobileApplication, fileReferences, true);

			return synchronizeTask;
		}

		private IEnumerable<FileSystemReference> GetFilesForSynchronize()
		{
			// Deferred query: it runs when the storage service enumerates it and covers file nodes
			// from every project, skipping non-member items, as the registry stands at that
			// moment.
			var fileReferences =
				this.ProjectRegistry.Items
					.SelectMany(projectNode => projectNode.AllNodes)
					.OfType<FileNode>()
					.Where(itemNode => !itemNode.IsNonMemberItem)
					.Select(itemNode => FileSystemReference.Create(itemNode.Url));

			return fileReferences;
		}

		#endregion
	}
}
