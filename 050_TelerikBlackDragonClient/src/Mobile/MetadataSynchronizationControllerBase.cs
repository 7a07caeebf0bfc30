/*
 * Makes sure the framework resource files named by the current metadata exist locally and
 * downloads the missing ones. Once imports are satisfied, it checks once, refreshes metadata on
 * each login, and checks again whenever metadata is updated. Each check runs on the thread pool.
 * It asks the subclass for file paths, keeps those absent under the local resources path and
 * downloads them in parallel from the remote URI. A subclass may choose to absorb download
 * failures.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Mobile
{
	public abstract class MetadataSynchronizationControllerBase<T> : IController, IPartImportsSatisfiedNotification
	{
		/// <summary>
		/// Created in the constructor, so it exists before any check. It is completed only when
		/// every download of a check succeeds or is handled.
		/// </summary>
		protected TaskCompletionSource SynchronizationTask { get; set; }

		[Import]
		public IAuthenticationService AuthenticationService { get; set; }
		
		[Import]
		public IFileSystemHelper FileSystemHelper { get; set; }

		[Import]
		public IRemoteFileHelper RemoteFileHelper { get; set; }

		[Import]
		public IFrameworkMetadataService<T> MetadataService { get; set; }

		[Import]
		public ILogger Logger { get; set; }

		public abstract IFrameworkConfiguration FrameworkConfiguration { get; set; }

		public MetadataSynchronizationControllerBase()
		{
			this.SynchronizationTask = new TaskCompletionSource();
		}

		public virtual void OnImportsSatisfied()
		{
			this.AuthenticationService.LoggedIn += (_, __) => { this.MetadataService.UpdateFrameworkMetadata(); };
			this.MetadataService.MetadataUpdated += (_, e) => UpdateMigration();

			this.UpdateMigration();
		}

		protected abstract IEnumerable<string> GetFilesPathsForSynchronization(T frameworkMedata);

		/// <summary>
		/// The default is false, so every download exception is rethrown and fails the whole check.
		/// </summary>
		protected virtual bool HandleResourceDownloadException(Exception exception)
		{
			return false;
		}

		protected string GetResourceFullPath(string filePath)
		{
			// The name is lowercased locally: Plugins\A.js is looked up as plugins\a.js under
			// LocalResourcesPath.
			return Path.Combine(this.FrameworkConfiguration.LocalResourcesPath, filePath.ToLower());
		}

		private void UpdateMigration()
		{
			T frameworkMetadata = this.MetadataService.GetFrameworkMetadata();
			async Task updateResourcesAsync()
			{
				// Deferred: existence is tested when WhenAll enumerates the download tasks.
				var filesThatDoNotExist = this.GetFilesPathsForSynchronization(frameworkMetadata).Where(filePath => !this.FileSystemHelper.FileExists(this.GetResourceFullPath(filePath)));
				Task downloadFileAsync(string fileToDownload)
				{
					async Task local()
					{
						try
						{
							await this.DownloadFileAsync(fileToDownload);
						}
						catch (Exception ex)
						{
							if (!this.HandleResourceDownloadException(ex))
							{
								// The rethrow faults WhenAll, so SetResult below is skipped for
								// this check.
								throw;
							}
						}
					}
					return local();
				}
				var resourceDownloadTasks = filesThatDoNotExist.Select(downloadFileAsync);

				await Task.WhenAll(resourceDownloadTasks);
				this.SynchronizationTask.SetResult();
			}
			// Faults from the background check are logged instead of reaching the caller.
			Task.Run(updateResourcesAsync).LogExceptions(this.Logger, Category.Exception);
		}

		private Task DownloadFileAsync(string filePath)
		{
			// The added slash makes a base of .../res resolve plugins\x.js to
			// .../res/plugins/x.js. Without it, res would be replaced. The remote name keeps its
			// case, while the local target is lowercased.
			var downloadUri = new Uri(new Uri(this.FrameworkConfiguration.ResourcesRemoteUri + "/"), filePath.Replace("\\", "/"));
			return this.RemoteFileHelper.DownloadFileAsync(downloadUri, this.GetResourceFullPath(filePath));
		}
	}
}
