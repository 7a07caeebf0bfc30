/*
 * Stores files on an iOS device by mapping storage references to paths under a fixed LiveSync
 * folder and doing every operation through an AFC client. The base class calls the Core overrides,
 * and each one builds its device path with GetPath. A save deletes any existing file, opens a
 * write stream (creating the parent folder if it is missing) and copies the local contents in. A
 * delete walks directories depth-first. Completing a batch runs the supplied refresh callback, and
 * disposal releases the AFC client.
 */
using iMobileDeviceSharp.Afc;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Mobile.iOS
{
	internal class HouseArrestStorage : RemoteStorageBase
	{
		/// <summary>
		/// Relative paths are appended straight after this prefix, so its trailing slash supplies
		/// the separator.
		/// </summary>
		private const string LiveSyncFolder = "/Library/Application Support/LiveSync/";

		private readonly AfcClient afcClient;

		private readonly Func<Task> refreshTask;

		internal HouseArrestStorage(ILiveSyncContext liveSyncContext, string targetConfiguration, AfcClient afcClient, Func<Task> refreshTask)
			: base (liveSyncContext, targetConfiguration, DevicePlatform.iOS)
		{
			this.afcClient = afcClient;
			this.refreshTask = refreshTask;
		}

		/// <summary>
		/// The projectDeployed flag is ignored, so every batch completion triggers the refresh
		/// callback.
		/// </summary>
		protected override Task CompleteBatchAsync(bool projectDeployed)
		{
			return this.refreshTask();
		}

		protected override void DisposeCore()
		{
			this.afcClient.Dispose();

			base.DisposeCore();
		}

		protected override Task SaveCoreAsync(FileSystemReference reference, IFileContents contents)
		{
			return Task.Run(async () =>
            {
				// Clears any earlier file at the target path before the new contents are written.
				await this.DeleteFileIfExistsAsync(reference).OnDefaultScheduler();

				using (var remoteStream = await this.OpenWriteAsync(reference).OnDefaultScheduler())
				using (var localStream = contents.OpenRead()) 
                {
					await localStream.CopyToAsync(remoteStream, Progress<long>.None, CancellationToken.None).OnDefaultScheduler();
				}
			});
		}

		private async Task DeleteFileIfExistsAsync(FileSystemReference reference) 
        {
			try 
            {
				var path = this.GetPath(reference);

				await this.afcClient.RemovePathAsync(path)
                                    .OnDefaultScheduler();
			} 
            catch (AfcException exc) 
            {
				// Only a not-found error is swallowed, which lets a save create a new file; any
				// other AFC failure reaches the caller.
				if (exc.ErrorCode != AfcErrorCode.ObjectNotFound) 
                {
					throw;
				}
			}
		}

		protected override Task DeleteCoreAsync(FileSystemReference reference)
		{
			return this.DeleteRecursiveAsync(this.GetPath(reference));
		}

		protected override Task RenameCoreAsync(FileSystemReference oldReference, FileSystemReference newReference)
		{
			return this.afcClient.RenameAsync(this.GetPath(oldReference), this.GetPath(newReference));
		}

		protected override Task CreateDirectoryCoreAsync(FileSystemReference reference)
		{
			return this.afcClient.CreateDirectoryAsync(this.GetPath(reference));
		}

		protected override async Task CopyCoreAsync(FileSystemReference source, FileSystemReference destination)
		{
			using (var sourceContents = await this.OpenReadAsync(source).OnDefaultScheduler())
			using (var destinationContents = await this.OpenWriteAsync(destination).OnDefaultScheduler()) 
            {
				await sourceContents.CopyToAsync(destinationContents, Progress<long>.None, CancellationToken.None).OnDefaultScheduler();
			}
		}

		/// <summary>
		/// Children go before their parent, so a directory is removed only after its contents. For
		/// example, deleting "/a" that holds file "b" removes "/a/b" first and then "/a".
		/// </summary>
		private async Task DeleteRecursiveAsync(string path) 
        {
			var stat = await this.afcClient.GetFileInfoAsync(path).OnDefaultScheduler();

			if (stat.Kind == AfcFileKind.Directory) 
            {
				var entities = await this.afcClient.GetDirectoryContentsAsync(path).OnDefaultScheduler();
				foreach (var entity in entities) 
                {
					await this.DeleteRecursiveAsync(path + "/" + entity).OnDefaultScheduler();
				}
			}

			await this.afcClient.RemovePathAsync(path).OnDefaultScheduler();
		}

		private string GetPath(FileSystemReference reference)
		{
			// Backslashes become forward slashes, so a relative path of "app\main.js" maps to
			// "/Library/Application Support/LiveSync/app/main.js".
			return LiveSyncFolder + reference.CreateRelativePath(this.RootReference).Replace('\\', '/');
		}

		private async Task<Stream> OpenReadAsync(FileSystemReference reference) 
        {
			var path = this.GetPath(reference);

			return await this.afcClient.OpenFileAsync(path, FileAccess.Read).OnDefaultScheduler();
		}

		private async Task<Stream> OpenWriteAsync(FileSystemReference reference) 
        {
			var path = this.GetPath(reference);
			// The parent is everything before the last slash, e.g. ".../LiveSync/app" for
			// ".../LiveSync/app/main.js". Only this one level is checked.
			var folder = path.Substring(0, path.LastIndexOf('/'));

			var hasFolder = await this.afcClient.PathExistsAsync(folder).OnDefaultScheduler();
			if (!hasFolder) 
            {
				await this.afcClient.CreateDirectoryAsync(folder).OnDefaultScheduler();
			}

			return await this.afcClient.OpenFileAsync(path, FileAccess.Write).OnDefaultScheduler();
		}
	}
}
