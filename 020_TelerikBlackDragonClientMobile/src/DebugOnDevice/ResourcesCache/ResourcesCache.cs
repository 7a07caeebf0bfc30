using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile.Services;
using Telerik.BlackDragon.Client.UI.Helpers;
using Telerik.BlackDragon.Client.Collections;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Client.Mobile.DebugOnDevice.ResourcesCache
{
	/// <summary>
	/// Serves dev tools resources from a disk cache kept per version, and downloads any missing
	/// file through one shared HTTP client. The constructor maps the dev tools URL to a version URL
	/// prefix and to a cache folder named after its last folder segment. GetResourceTask strips
	/// that prefix from a resource URL to locate the file. A file that is already cached is opened
	/// at once. Any other file is queued for download, saved, transpiled first when a .js file is
	/// requested that way, and then opened. OnImportsSatisfied creates the client, so it must run
	/// before any download.
	/// </summary>
	public class ResourcesCache : IResourcesCache, IDisposable, IPartImportsSatisfiedNotification
	{
		/// <summary>
		/// Disclaimer: it should be the same as <see cref="WebViewDummyEmulatorHelper.DevToolsCacheRootFolderName"/>
		/// We are using one way reference to prevent cycle reference problem with MEF because 
		/// <see cref="WebViewDummyEmulatorHelper"/> depends on <see cref="ResourcesCache"/>
		/// </summary>
		private const string DevToolsCacheRootFolderName = "DevTools";

		/// <summary>
		/// Ends the name of the folder beside the version folder that holds the transpiled scripts.
		/// </summary>
		private const string TranspiledFolderSuffix = ".transpiled";

		#region Properties

		[Import]
		public IFileSystemHelper FileSystemHelper { get; set; }

		[Import]
		public ITranspilerService TranspilerService { get; set; }

		[Import]
		public IHttpClientFactory HttpClientFactory { get; set; }

		[Import]
		public ILogger Logger { get; set; }

		#endregion

		#region Fields

		private readonly WorkQueue downloadsQueue;

		private readonly string cacheRootPath;
		private readonly string cachePath;

		/// <summary>
		/// Url under of which the resources are downloaded
		/// (it could be different for each version of the IDE -
		/// for example Telerik.BlackDragon.Client.ide_2016_1_331_Release_c9aa6b55)
		/// </summary>
		private readonly string devToolsVersionUrl;

		private HttpClient httpClient;

		#endregion

		#region Constructors

		public ResourcesCache(string devToolsUrl)
		{
		    this.cacheRootPath = PackageCacheHelper.GetCachePath(ResourcesCache.DevToolsCacheRootFolderName);
		    this.downloadsQueue = new WorkQueue();

			//<DevToolsFolderRootUrl>/Telerik.BlackDragon.Client.<uiType>_<version>_Release_<hash>
			var devToolsUri = new Uri(ResourceNameHelper.TrimQuery(devToolsUrl));

			//(Telerik.BlackDragon.Client.<uiType>_<version>_Release_<hash>)
			var devToolsUrlSegments = devToolsUri.Segments.Take(devToolsUri.Segments.Length - 1);

			//<scheme>://<host>/DevToolsSharedResources/Client/0.0.1/<uiType>/Telerik.BlackDragon.Client.<uiType>_<version>_Release_<hash> 
			this.devToolsVersionUrl = string.Format("{0}://{1}{2}", devToolsUri.Scheme, devToolsUri.Authority, string.Concat(devToolsUrlSegments));

			var devToolsVersion = devToolsUrlSegments.Last().TrimEnd(Path.AltDirectorySeparatorChar);

			//<DevToolsCacheRoot>/Telerik.BlackDragon.Client.<uiType>_<version>_Release_<hash>
			this.cachePath = Path.Combine(this.cacheRootPath, devToolsVersion);
		}

		#endregion

		#region Imports

		public void OnImportsSatisfied()
		{
		    this.httpClient = this.HttpClientFactory.CreateHttpClient();
		}

		#endregion

		#region Disposable

		/// <summary>
		/// httpClient stays null if imports were never satisfied, so each field is checked before
		/// disposal.
		/// </summary>
		public void Dispose()
		{
			if (this.httpClient != null)
			{
				this.httpClient.Dispose();
			}

			if (this.downloadsQueue != null)
			{
				this.downloadsQueue.Dispose();
			}
		}

		#endregion

		#region IResourcesCache Implementation

		public IResourceTask GetResourceTask(string resourceUrl, bool transpile)
		{
			var resourcePath = resourceUrl.Substring(this.devToolsVersionUrl.Length);

			var resourceTask = new ResourceTask
			{
				Url = resourceUrl,
				FilePath = Path.Combine(this.cachePath, resourcePath)
			};
			// Only files ending in .js are transpiled, and the extension is compared without
			// regard to case.
			resourceTask.Transpile = transpile && Path.GetExtension(resourceTask.FilePath).EqualsOrdinalIgnoreCase(".js");
			// A transpiled script is cached apart from the downloaded one, so a script asked for
			// both ways is served each way.
			if (resourceTask.Transpile)
			{
				// For example, <cache root>/Ver.transpiled/js/x.js.
				resourceTask.FilePath = Path.Combine(this.cachePath + ResourcesCache.TranspiledFolderSuffix, resourcePath);
			}

			if (this.FileSystemHelper.FileExists(resourceTask.FilePath))
			{
				resourceTask.IsCached = true;
				// The cached file is opened now and wrapped in a task that has already finished.
				resourceTask.Task = Task.FromResult(this.FileSystemHelper.TryOpenFileForReading(resourceTask.FilePath, 10));
			}
			else
			{
				var resourceTaskCompletion = new TaskCompletionSource<Stream>();
				// The download runs later from the queue; the caller gets the completion source's
				// task, which that download settles.
				this.downloadsQueue.Enqueue(() => DownloadResourceAsync(resourceTask, resourceTaskCompletion));
				resourceTask.Task = resourceTaskCompletion.Task;
				// IsCached becomes true only after the file is saved and opened; a cancelled or
				// faulted task leaves it false.
				resourceTaskCompletion.Task.ContinueWith(task => resourceTask.IsCached = true, TaskContinuationOptions.OnlyOnRanToCompletion);
			}

			return resourceTask;
		}

		private async Task DownloadResourceAsync(ResourceTask resourceTask, TaskCompletionSource<Stream> resourceTaskCompletion)
		{
			// The continuation handles success and failure alike, so the awaited task completes
			// either way; the outcome reaches the caller only through resourceTaskCompletion.
			await this.httpClient.GetStreamAsync(resourceTask.Url)
				.ContinueWith(task =>
			{
				try
				{
					if (task.Status == TaskStatus.RanToCompletion)
					{
						this.SaveResource(resourceTask, task.Result);
						resourceTaskCompletion.SetResult(this.FileSystemHelper.TryOpenFileForReading(resourceTask.FilePath, 10));
					}
					else
					{
						// A failed or cancelled request is logged, and the caller sees
						// cancellation rather than the request's exception.
						this.Logger.LogSilently(task.Exception);
						resourceTaskCompletion.SetCanceled();
					}
				}
				catch (Exception ex)
				{
					// An error while saving, transpiling or opening faults the caller's task
					// instead.
					resourceTaskCompletion.SetException(ex);
				}
			});
		}
		#endregion

		#region Helper methods

		private void SaveResource(ResourceTask resourceTask, Stream resourceStream)
		{
			// Only the transpiled text is written, at the .transpiled path; the downloaded script
			// itself is not stored in the cache.
			if (resourceTask.Transpile)
			{
				string content;
				using (var reader = new StreamReader(resourceStream))
				{
					content = reader.ReadToEnd();
				}

				var transpiledContent = this.TranspilerService.TranspileJs(content);
				this.FileSystemHelper.Save(resourceTask.FilePath, transpiledContent.AsStream());
			}
			else
			{
				this.FileSystemHelper.Save(resourceTask.FilePath, resourceStream);
			}
		}

		#endregion

		/// <summary>
		/// Holds one request's URL, cache path and state; callers read Task to get the opened
		/// stream.
		/// </summary>
		private class ResourceTask : IResourceTask
		{
			public string Url { get; set; }

			public string FilePath { get; set; }

			public bool IsCached { get; set; }

			public bool Transpile { get; set; }

			public Task<Stream> Task { get; set; }
		}
	}
}
