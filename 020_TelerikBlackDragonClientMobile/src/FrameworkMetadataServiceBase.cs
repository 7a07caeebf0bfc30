/*
 * Keeps a local JSON copy of framework metadata in step with the server and exposes it as a lazily
 * parsed T. Once the imports are satisfied, an update downloads the remote JSON and compares its
 * hash with the cached file. When they differ, it rewrites the file under a named mutex, resets
 * the lazy value and raises MetadataUpdated. GetFrameworkMetadata parses the cached file through
 * the subclass's Create on the first read after each reset. The mutex makes file reads and writes
 * wait for any other holder of the same name.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Net.Cache;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Multithreading;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Client.Mobile
{
	public abstract class FrameworkMetadataServiceBase<T> : IFrameworkMetadataService<T>, IPartImportsSatisfiedNotification
	{
		/// <summary>
		/// Its "N" form, 32 hex digits without hyphens, ends the mutex name.
		/// </summary>
		private static readonly Guid nameGuid = Guid.Parse("98810370-83B3-480C-9451-004E976C79F2");
		private readonly Mutex mutex;

		/// <summary>
		/// The last update started; UpdateFrameworkMetadata hands it back while it is still
		/// running.
		/// </summary>
		private Task syncTask;
		private Lazy<T> frameworkMetadataLazy;

		protected abstract IFrameworkConfiguration FrameworkConfiguration { get; }

		[Import]
		public IFileSystemHelper FileSystemHelper { get; set; }

		[Import]
		public IHttpClientFactory HttpClientFactory { get; set; }


		public FrameworkMetadataServiceBase()
		{
			const string mutexGlobalKeyPrefix = @"Local\";

			var typeName = typeof(T);
			var mutexKeyName = nameGuid.ToString("N");
			// The name is "Local\" plus T's full type name plus the GUID, so each metadata type
			// gets its own session-local mutex.
			mutex = MutexCreator.Create(mutexGlobalKeyPrefix + typeName + mutexKeyName);

			frameworkMetadataLazy = new Lazy<T>(GetFrameworkMetadataFromCache);
		}

		public void OnImportsSatisfied()
		{
			// Starts the first sync as soon as the dependencies are injected, without awaiting it.
			syncTask = UpdateFrameworkMetadata();
		}

		public T GetFrameworkMetadata()
		{
			var frameworkMetadata = frameworkMetadataLazy.Value;
			return frameworkMetadata;
		}

		public Task UpdateFrameworkMetadata()
		{
			// Concurrent callers share one in-flight download instead of starting a second one.
			if (syncTask == null || syncTask.IsCompleted)
			{
				syncTask = UpdateFrameworkMetadataCore();
				return syncTask;
			}

			return syncTask;
		}

		public abstract Task<ValidationResultInfo> ValidateFrameworkMigrationAsync(IProjectContext projectContext, Version frameworkVersion);

		protected abstract T Create(string frameworkMetadata);

		private async Task UpdateFrameworkMetadataCore()
		{
			Action<HttpClientHandler> handlerAction = handler =>
			{
				var webRequestHandler = handler as System.Net.Http.WebRequestHandler;
				if (webRequestHandler != null)
				{
					// Revalidate lets the HTTP cache serve the JSON only after checking it against
					// the server.
					webRequestHandler.CachePolicy = new RequestCachePolicy(RequestCacheLevel.Revalidate);
				}
			};

			using (var httpClient = HttpClientFactory.CreateHttpClient(handlerAction))
			{
				var frameworkMetadata = await httpClient.GetStringAsync(FrameworkConfiguration.JsonRemoteUri);

				// A missing cache file counts as invalid, so the first run writes the file and
				// raises the event.
				if (!IsCacheValid(frameworkMetadata))
				{
					using (var mutexLock = new MutexLock(mutex))
					{
						FileSystemHelper.WriteAllText(FrameworkConfiguration.JsonLocalPath, frameworkMetadata);
					}

					// Reset after the write, so the next read parses the new file.
					InvalidateFrameworkMetadata();
					RaiseFrameworkMetadataUpdated(frameworkMetadata);
				}
			}
		}

		private bool IsCacheValid(string frameworkMetadata)
		{
			if (!FileSystemHelper.FileExists(FrameworkConfiguration.JsonLocalPath))
			{
				return false;
			}

			var cachedFrameworkMetadataText = FileSystemHelper.ReadFileAsText(FrameworkConfiguration.JsonLocalPath);

			var cachedHash = HashHelper.ComputeMurmurHash(cachedFrameworkMetadataText);
			var jsonHash = HashHelper.ComputeMurmurHash(frameworkMetadata);
			// The two hash strings are compared ignoring case.
			return string.Equals(jsonHash, cachedHash, StringComparison.OrdinalIgnoreCase);
		}

		private void InvalidateFrameworkMetadata()
		{
			// Lazy<T> cannot be reset, so a fresh instance replaces it.
			frameworkMetadataLazy = new Lazy<T>(GetFrameworkMetadataFromCache);
		}

		private T GetFrameworkMetadataFromCache()
		{
			T result;
			string frameworkMetadata;
			using (var mutexLock = new MutexLock(mutex))
			{
				// Parsing stays inside the lock along with the read.
				frameworkMetadata = FileSystemHelper.ReadFileAsText(FrameworkConfiguration.JsonLocalPath);
				result = Create(frameworkMetadata);
			}

			return result;
		}

		#region Events

		public event EventHandler<EventArgs<string>> MetadataUpdated;

		private void RaiseFrameworkMetadataUpdated(string frameworkMetadata)
		{
			// Copied to a local so a handler removed between the check and the call cannot lead to
			// a null invoke.
			var metadataUpdated = MetadataUpdated;
			if (metadataUpdated != null)
			{
				var eventArgs = new EventArgs<string>(frameworkMetadata);
				metadataUpdated(this, eventArgs);
			}
		}

		#endregion
	}
}
