/*
 * Mirrors local project file operations (creating directories, creating, saving and deleting
 * files) onto remote server storage for a cloud-linked project. Each public method puts its server
 * call in a closure and passes it to Execute. Execute builds a sync filter rooted at the project
 * folder and runs the closure only when the project is linked with the cloud, is synchronized, and
 * the filter matches the reference. Otherwise the call completes without touching the server.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.IO;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.IO;
using Microsoft.VisualStudioTools.Project;

namespace Telerik.BlackDragon.Client.CloudProjects.Services
{
	/// <summary>
	/// Exported through MEF; both imported properties must be composed before any method runs,
	/// since Execute and the closures use them.
	/// </summary>
	[Export(typeof(IServerStorageProxyService))]
	public class ServerStorageProxyService : IServerStorageProxyService
	{
		[Import]
		public IServerStorage ServerStorage { get; set; }

		[Import]
		public IFileContentsProvider FileContentsProvider { get; set; }

		public async Task CreateDirectory(WelmelinProjectNode projectNode, FileSystemReference reference)
		{
			await Execute(projectNode, reference, async () =>
			{
				// Path and application lookup sit inside the closure, so they run only when
				// Execute's conditions pass.
				var targetPath = projectNode.ResolveAbsolutePathToRemoteCodePath(reference);
				var application = projectNode.GetRemoteApplicationInfo();

				await ServerStorage.CreateDirectory(application, targetPath);
			});
		}

		public async Task Create(WelmelinProjectNode projectNode, FileSystemReference reference, IFileContents contents)
		{
			await Execute(projectNode, reference, async () =>
			{
				var targetPath = projectNode.ResolveAbsolutePathToRemoteCodePath(reference);
				var application = projectNode.GetRemoteApplicationInfo();

				await ServerStorage.Create(application, targetPath, contents);
			});
		}


		public async Task Save(WelmelinProjectNode projectNode, FileSystemReference reference, IFileContents contents)
		{
			await Execute(projectNode, reference, async () =>
			{
				var targetPath = projectNode.ResolveAbsolutePathToRemoteCodePath(reference);
				var application = projectNode.GetRemoteApplicationInfo();

				await ServerStorage.Save(application, targetPath, contents);
			});
		}

		public async Task Delete(WelmelinProjectNode projectNode, FileSystemReference reference)
		{
			await Execute(projectNode, reference, async () =>
			{
				var targetPath = projectNode.ResolveAbsolutePathToRemoteCodePath(reference);
				var application = projectNode.GetRemoteApplicationInfo();

				await ServerStorage.Delete(application, targetPath);
			});
		}

		/// <summary>
		/// A fresh filter is built and initialized on every call rather than cached, even when the
		/// project turns out not to be linked.
		/// </summary>
		private async Task Execute(WelmelinProjectNode projectNode, FileSystemReference reference, Func<Task> action)
		{
			var filter = new CloudAppSyncFileFilter(this.FileContentsProvider, FileSystemReference.FromPath(projectNode.ProjectFolder));
			// Initialization must finish before IsMatch is consulted below.
			await filter.InitlializeAsync();

			// When any condition fails, the action is skipped silently and the returned task
			// completes normally.
			if (projectNode.IsLinkedWithCloud() && projectNode.IsSynchronized && filter.IsMatch(reference))
			{
				await action();
			}
		}
	}
}
