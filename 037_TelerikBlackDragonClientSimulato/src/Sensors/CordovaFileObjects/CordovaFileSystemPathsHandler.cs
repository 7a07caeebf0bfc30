/*
 * Answers the file-system-paths plugin's requestAllPaths call with a CordovaFileSystemPaths
 * object. Each of its properties is the absolute root path of the matching storage type, as
 * resolved by the imported utils. The import must therefore be satisfied before the method is
 * invoked. The arguments string is ignored, and the built object is what the invocator receives as
 * the call's result.
 */
namespace Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects
{
	using System.ComponentModel.Composition;

	using Newtonsoft.Json;

	/// <summary>
	/// Defines a handler for the file-system-paths native interface
	/// </summary>
	internal class CordovaFileSystemPathsHandler : ICordovaFileObjectsHandler
	{
		/// <inheritdoc />
		[Import]
		public ICordovaFileObjectsUtils CordovaFileObjectsUtils { get; set; }

		/// <summary>
		/// Gets the native file-system-paths plugin paths to the logged in user sandbox.
		/// </summary>
		/// <param name="invocator">The callback invocator to use for execution results/errors.</param>
		/// <param name="arguments">This parameter is not used.</param>
		[CordovaMethod("requestAllPaths")]
		public void RequestAllPaths(CallbackInvocator invocator, string arguments)
		{
			// handleErrorCode is passed as false, so this call turns off that option of the helper
			// for any failure raised while resolving the roots.
			invocator.ExecuteWithDefaultErrorCode(
			    () =>
			    {
				    // All eleven storage roots are resolved again on every call and this handler
				    // keeps no copy. A root that changes between requests therefore shows up in
				    // the next response.
				    return new CordovaFileSystemPaths
				           {
					           ApplicationDirectory = this.CordovaFileObjectsUtils.GetStorageRootAbsolutePath(StorageType.ApplicationDirectory),
					           ApplicationStorageDirectory = this.CordovaFileObjectsUtils.GetStorageRootAbsolutePath(StorageType.ApplicationStorageDirectory),
					           CacheDirectory = this.CordovaFileObjectsUtils.GetStorageRootAbsolutePath(StorageType.CacheDirectory),
					           DataDirectory = this.CordovaFileObjectsUtils.GetStorageRootAbsolutePath(StorageType.DataDirectory),
					           DocumentsDirectory = this.CordovaFileObjectsUtils.GetStorageRootAbsolutePath(StorageType.DocumentsDirectory),
					           ExternalApplicationStorageDirectory = this.CordovaFileObjectsUtils.GetStorageRootAbsolutePath(StorageType.ExternalApplicationStorageDirectory),
					           ExternalCacheDirectory = this.CordovaFileObjectsUtils.GetStorageRootAbsolutePath(StorageType.ExternalCacheDirectory),
					           ExternalDataDirectory = this.CordovaFileObjectsUtils.GetStorageRootAbsolutePath(StorageType.ExternalDataDirectory),
					           ExternalRootDirectory = this.CordovaFileObjectsUtils.GetStorageRootAbsolutePath(StorageType.ExternalRootDirectory),
					           SyncedDataDirectory = this.CordovaFileObjectsUtils.GetStorageRootAbsolutePath(StorageType.SyncedDataDirectory),
					           TempDirectory = this.CordovaFileObjectsUtils.GetStorageRootAbsolutePath(StorageType.TempDirectory),
				           };
			    },
			    handleErrorCode: false);
		}
	}
}
