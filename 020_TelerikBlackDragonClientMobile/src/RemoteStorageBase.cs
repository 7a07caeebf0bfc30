/*
 * Sends local file changes to a remote live-sync target. Each public call such as Save, Delete or
 * Rename first maps the path to its untargeted name. It then pairs an async core call with an
 * operation descriptor and enqueues the pair. The work queue passes each pair to ProcessItemAsync,
 * which runs the derived class's core method and raises one completed or failed event per
 * operation. Begin and End batch calls travel through the same queue, and a nesting counter
 * decides when the subclass initializes or completes a batch. After disposal, newly scheduled work
 * is dropped.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
	using System;
	using System.ComponentModel.Composition;
	using System.Linq;
	using System.Threading.Tasks;
	using Telerik.BlackDragon.Client.Collections;
	using Telerik.BlackDragon.Client.IO;
	using Telerik.BlackDragon.Common;
	using Telerik.BlackDragon.Common.Helpers;
	using Telerik.BlackDragon.Common.IO;
	using Telerik.BlackDragon.Common.Settings;
	using Telerik.BlackDragon.Common.Data.MobileService;
	using Telerik.BlackDragon.Client.Project;

	public abstract class RemoteStorageBase : IRemoteStorage, IDisposable
	{
		/// <summary>
		/// Guards disposed together with enqueueing and queue disposal, so Schedule can never
		/// enqueue into a queue that has already been disposed.
		/// </summary>
		private readonly object objLock = new object();
		private bool disposed;
		private readonly WorkQueue<Tuple<Func<Task>, RemoteStorageOperation>> queue;
		private readonly ILiveSyncContext liveSyncContext;
		private readonly IMultipleTargetsHandler targetHandler;

		private readonly string targetConfiguration;
		private readonly DevicePlatform targetPlatform;

		/// <summary>
		/// Nesting depth of open batches. Only the 0→1 and 1→0 transitions reach the subclass
		/// hooks, and file operations that run while it is zero fail.
		/// </summary>
		private int runningBatchesCount;

		public event EventHandler BatchOperationStarted;
		public event EventHandler BatchOperationCompleted;
		public event EventHandler<RemoteOperationEventArgs> RemoteStorageOperationCompleted;
		public event EventHandler<RemoteOperationErrorEventArgs> RemoteStorageOperationFailed;

		public FileSystemReference RootReference
		{
			get
			{
				return this.liveSyncContext.RootReference;
			}
		}

		protected RemoteStorageBase(ILiveSyncContext liveSyncContext, string targetConfiguration, DevicePlatform targetPlatform)
		{
			// Every scheduled tuple is handed to ProcessItemAsync when the queue runs it.
			this.queue = new WorkQueue<Tuple<Func<Task>, RemoteStorageOperation>>(this.ProcessItemAsync);
			this.liveSyncContext = liveSyncContext;
			this.targetConfiguration = targetConfiguration;
			this.targetPlatform = targetPlatform;

			// A file can be targeted both by device platform and by project configuration, so the
			// combined handler holds one handler for each of these two dimensions.
			var configurations = liveSyncContext.ProjectMetadata.GetConfigurations();
			var deviceTargetHandler = TargetHandler.CreateFrom<DevicePlatform>();
			var configurationHandler = new TargetHandler(configurations);

			this.targetHandler = new MultipleTargetsHandler(new ITargetHandler[] { deviceTargetHandler, configurationHandler });
		}

		/// <summary>
		/// Directories are accepted whenever live sync covers them. Files must also be targeted, by
		/// their path, at this storage's configuration and platform.
		/// </summary>
		public virtual bool CanProcess(FileSystemReference reference)
		{
			if (!this.liveSyncContext.ShouldLiveSync(reference))
			{
				return false;
			}

			if (reference.IsDirectory)
			{
				return true;
			}

			return this.targetHandler.CanTarget(reference.Path, this.targetConfiguration, this.targetPlatform);
		}

		public void Dispose()
		{
			this.DisposeCore();
		}

		protected virtual void DisposeCore()
		{
			lock (this.objLock)
			{
				this.queue.Dispose();
				this.disposed = true;
			}
		}

		public void BeginBatchOperation()
		{
			this.Schedule(() => this.BeginBatchOperationCoreAsync(), RemoteStorageOperation.EnqueueBatchOperation());
		}

		/// <summary>
		/// Example: two Begins followed by two Ends raise BatchOperationStarted twice, but
		/// InitializeBatchOperationAsync and CompleteBatchAsync run once each and
		/// BatchOperationCompleted fires once.
		/// </summary>
		protected async Task BeginBatchOperationCoreAsync()
		{
			this.RaiseBatchOperationStarted();

			this.runningBatchesCount++;

			if (this.runningBatchesCount > 1)
			{
				return;
			}

			await this.InitializeBatchOperationAsync();
		}

		protected virtual Task InitializeBatchOperationAsync()
		{
			return TaskCompletionSource.New();
		}

		public void EndBatchOperation(bool projectDeployed)
		{
			this.Schedule(() => this.EndBatchOperationCoreAsync(projectDeployed), RemoteStorageOperation.DequeueBatchOperation());
		}

		/// <summary>
		/// The finally makes BatchOperationCompleted fire even when CompleteBatchAsync throws. The
		/// exception still propagates to ProcessItemAsync, which reports it as a failed operation.
		/// </summary>
		protected async Task EndBatchOperationCoreAsync(bool projectDeployed)
		{
			this.runningBatchesCount--;

			if (this.runningBatchesCount != 0)
			{
				return;
			}

			try
			{
				await this.CompleteBatchAsync(projectDeployed);
			}
			finally
			{
				this.RaiseBatchOperationCompleted();
			}
		}

		/// <summary>
		/// Create and Save both schedule SaveCoreAsync and differ only in the operation descriptor
		/// they report.
		/// </summary>
		public void Create(FileSystemReference reference, IFileContents contents)
		{
			this.ExecuteAsBatchOperation(() =>
			{
				var target = this.GetTargetReference(reference);
				var operation = RemoteStorageOperation.Create(target);
				// The target and contents are captured in the closure and are only used when the
				// queue runs the item.
				this.Schedule(() => this.SaveCoreAsync(target, contents), operation);
			}, false);
		}

		public void Save(FileSystemReference reference, IFileContents contents)
		{
			this.ExecuteAsBatchOperation(() =>
			{
				var target = this.GetTargetReference(reference);
				var operation = RemoteStorageOperation.Save(target);
				this.Schedule(() => this.SaveCoreAsync(target, contents), operation);
			}, false);
		}

		protected abstract Task CompleteBatchAsync(bool projectDeployed);

		protected abstract Task SaveCoreAsync(FileSystemReference reference, IFileContents contents);

		public void Delete(FileSystemReference reference)
		{
			this.ExecuteAsBatchOperation(() =>
			{
				var target = this.GetTargetReference(reference);
				var operation = RemoteStorageOperation.Delete(target);
				this.Schedule(() => this.DeleteCoreAsync(target), operation);
			}, false);
		}

		protected abstract Task DeleteCoreAsync(FileSystemReference reference);

		public void Rename(FileSystemReference oldReference, FileSystemReference newReference)
		{
			this.ExecuteAsBatchOperation(() =>
			{
				var fromTarget = this.GetTargetReference(oldReference);
				var toTarget = this.GetTargetReference(newReference);
				// When both paths strip to the same target name, nothing is scheduled and no event
				// is raised.
				if (fromTarget != toTarget)
				{
					var operation = RemoteStorageOperation.Rename(fromTarget, toTarget);
					this.Schedule(() => this.RenameCoreAsync(fromTarget, toTarget), operation);
				}
			}, false);
		}

		protected abstract Task RenameCoreAsync(FileSystemReference oldReference, FileSystemReference newReference);

		public void CreateDirectory(FileSystemReference reference)
		{
			this.ExecuteAsBatchOperation(() =>
			{
				// The path is used as given, which matches GetTargetReference returning
				// directories unchanged.
				var operation = RemoteStorageOperation.Create(reference);
				this.Schedule(() => this.CreateDirectoryCoreAsync(reference), operation);
			}, false);
		}

		protected abstract Task CreateDirectoryCoreAsync(FileSystemReference reference);
		public void Copy(FileSystemReference source, FileSystemReference destination)
		{
			this.ExecuteAsBatchOperation(() =>
			{
				var fromTarget = this.GetTargetReference(source);
				var toTarget = this.GetTargetReference(destination);
				if (fromTarget != toTarget)
				{
					var operation = RemoteStorageOperation.Copy(fromTarget, toTarget);
					this.Schedule(() => this.CopyCoreAsync(fromTarget, toTarget), operation);
				}
			}, false);
		}

		protected abstract Task CopyCoreAsync(FileSystemReference source, FileSystemReference destination);

		/// <summary>
		/// Maps a file path to its name on the remote side by removing this storage's platform
		/// marker and then its configuration marker. The reference type is preserved.
		/// </summary>
		private FileSystemReference GetTargetReference(FileSystemReference reference)
		{
			if (reference.IsDirectory)
			{
				return reference;
			}

			var targetFileName = reference.Path;

			// Remove platform targetting from the file name
			targetFileName = TargetHelper.StripTarget(targetFileName, this.targetPlatform);

			// Remove configuration targetting from the file name
			targetFileName = TargetHelper.StripTarget(targetFileName, this.targetConfiguration);

			return reference.CreateOfSameType(targetFileName);
		}

		private void RaiseBatchOperationStarted()
		{
			EventHelper.RaiseEvent(this, this.BatchOperationStarted);
		}

		private void RaiseBatchOperationCompleted()
		{
			EventHelper.RaiseEvent(this, this.BatchOperationCompleted);
		}

		private void RaiseRemoteStorageOperationCompleted(RemoteStorageOperation operation)
		{
			EventHelper.RaiseEvent(this, this.RemoteStorageOperationCompleted, () => new RemoteOperationEventArgs(operation));
		}

		private void RaiseRemoteStorageOperationFailed(RemoteStorageOperation operation, Exception exception)
		{
			EventHelper.RaiseEvent(this, this.RemoteStorageOperationFailed, () => new RemoteOperationErrorEventArgs(operation, exception));
		}

		/// <summary>
		/// After disposal the operation is silently dropped, so none of the events fire for it.
		/// </summary>
		private void Schedule(Func<Task> func, RemoteStorageOperation operation)
		{
			lock (this.objLock)
			{
				if (this.disposed)
				{
					return;
				}

				this.queue.Enqueue(Tuple.Create(func, operation));
			}
		}

		/// <summary>
		/// Every exception, including the batch assertion, is turned into a
		/// RemoteStorageOperationFailed event, so a failing item never escapes to the queue.
		/// </summary>
		private async Task ProcessItemAsync(Tuple<Func<Task>, RemoteStorageOperation> tuple)
		{
			try
			{
				this.AssertBatchOperationRunning(tuple.Item2);

				// The completed event is raised only after the core task has finished
				// successfully.
				await tuple.Item1().OnDefaultScheduler();
				this.RaiseRemoteStorageOperationCompleted(tuple.Item2);
			}
			catch (Exception exception)
			{
				this.RaiseRemoteStorageOperationFailed(tuple.Item2, exception);
			}
		}

		private void AssertBatchOperationRunning(RemoteStorageOperation operation)
		{
			// Only the batch enqueue and dequeue operations may run while no batch is open. Any
			// other type throws here, and the message names that operation type.
			if (operation.Type != RemoteStorageOperationType.EnqueueBatch && operation.Type != RemoteStorageOperationType.DequeueBatch && this.runningBatchesCount < 1)
			{
				throw new InvalidOperationException(string.Format("Can not {0} because no batch operation has started", operation.Type));
			}
		}
	}
}
