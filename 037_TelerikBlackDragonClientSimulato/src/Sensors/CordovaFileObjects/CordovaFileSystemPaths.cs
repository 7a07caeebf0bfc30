namespace Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects
{
	using Newtonsoft.Json;

	/// <summary>
	/// Defines the object received as part of the result of 'requestAllPaths' invocation of file-system-paths Cordova plugin.
	/// For convenience all of the properties are defined as fields.
	/// </summary>
	internal class CordovaFileSystemPaths
	{
		/// <summary>
		/// Defines the application directory property.
		/// </summary>
		[JsonProperty("applicationDirectory")]
		public string ApplicationDirectory;

		/// <summary>
		/// Defines the application storage directory property.
		/// </summary>
		[JsonProperty("applicationStorageDirectory")]
		public string ApplicationStorageDirectory;

		/// <summary>
		/// Defines the data directory property.
		/// </summary>
		[JsonProperty("dataDirectory")]
		public string DataDirectory;

		/// <summary>
		/// Defines the cache directory property.
		/// </summary>
		[JsonProperty("cacheDirectory")]
		public string CacheDirectory;

		/// <summary>
		/// Defines the external application storage directory property.
		/// </summary>
		[JsonProperty("externalApplicationStorageDirectory")]
		public string ExternalApplicationStorageDirectory;

		/// <summary>
		/// Defines the external data directory property.
		/// </summary>
		[JsonProperty("externalDataDirectory")]
		public string ExternalDataDirectory;

		/// <summary>
		/// Defines the external cache directory property.
		/// </summary>
		[JsonProperty("externalCacheDirectory")]
		public string ExternalCacheDirectory;

		/// <summary>
		/// Defines the external root directory property.
		/// </summary>
		[JsonProperty("externalRootDirectory")]
		public string ExternalRootDirectory;

		/// <summary>
		/// Defines the temp directory property.
		/// </summary>
		[JsonProperty("tempDirectory")]
		public string TempDirectory;

		/// <summary>
		/// Defines the synced data directory property.
		/// </summary>
		[JsonProperty("syncedDataDirectory")]
		public string SyncedDataDirectory;

		/// <summary>
		/// Defines the documents directory property.
		/// </summary>
		[JsonProperty("documentsDirectory")]
		public string DocumentsDirectory;

		/// <summary>
		/// Initializes a new instance of the <see cref="CordovaFileSystemPaths" /> class.
		/// </summary>
		public CordovaFileSystemPaths()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CordovaFileSystemPaths" /> class with all of its paths.
		/// </summary>
		public CordovaFileSystemPaths(
			string applicationDirectory,
			string applicationStorageDirectory,
			string dataDirectory,
			string cacheDirectory,
			string externalApplicationStorageDirectory,
			string externalDataDirectory,
			string externalCacheDirectory,
			string externalRootDirectory,
			string tempDirectory,
			string syncedDataDirectory,
			string documentsDirectory)
		{
			// The parameter order differs from the field declaration order (data comes before
			// cache here), so callers must pass paths by this signature rather than by field
			// order.
			this.ApplicationDirectory = applicationDirectory;
			this.ApplicationStorageDirectory = applicationStorageDirectory;
			this.DataDirectory = dataDirectory;
			this.CacheDirectory = cacheDirectory;
			this.ExternalApplicationStorageDirectory = externalApplicationStorageDirectory;
			this.ExternalDataDirectory = externalDataDirectory;
			this.ExternalCacheDirectory = externalCacheDirectory;
			this.ExternalRootDirectory = externalRootDirectory;
			this.TempDirectory = tempDirectory;
			this.SyncedDataDirectory = syncedDataDirectory;
			this.DocumentsDirectory = documentsDirectory;
		}
	}
}
