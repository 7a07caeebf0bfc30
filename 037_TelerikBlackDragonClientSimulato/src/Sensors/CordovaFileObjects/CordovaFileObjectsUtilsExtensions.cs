namespace Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects
{
	using System;

	/// <summary>
	/// Used at a higher abstraction level when a new directory entry should be created.
	/// </summary>
	public static class CordovaFileObjectsUtilsExtensions
	{
		/// <summary>
		/// Creates a new cordova directory entry. The storage type is inferred based on where the physical location of the directory resides.
		/// </summary>
		/// <param name="utils">Used for all underlying hierarchical functionality.</param>
		/// <param name="name">The name of the directory entry. (Usually this is the name of the directory)</param>
		/// <param name="pathUri">The uri which represents the qualified location of the directory entry.</param>
		/// <returns>A new instance of <see cref="CordovaDirectoryEntry"/> populated with appropriate values.</returns>
		public static CordovaDirectoryEntry CreateDirectoryEntry(this ICordovaFileObjectsUtils utils, string name, Uri pathUri)
		{
			// The storage type is inferred from the unescaped-free AbsolutePath. A path outside
			// every known root gets the default type from GetStorageTypeOrDefault.
			var storageType = utils.GetStorageTypeOrDefault(pathUri.AbsolutePath);
			return utils.CreateDirectoryEntry(name, pathUri, storageType);
		}

		/// <summary>
		/// Creates a new cordova directory entry.
		/// </summary>
		/// <param name="utils">Used for all underlying hierarchical functionality.</param>
		/// <param name="name">The name of the directory entry. (Usually this is the name of the directory)</param>
		/// <param name="pathUri">The uri which represents the qualified location of the directory entry.</param>
		/// <param name="storageType">The type of the storage which owns the directory.</param>
		/// <returns>A new instance of <see cref="CordovaDirectoryEntry"/> populated with appropriate values.</returns>
		public static CordovaDirectoryEntry CreateDirectoryEntry(this ICordovaFileObjectsUtils utils, string name, Uri pathUri, StorageType storageType)
		{
			// The simulated prefix replaces the real root in the full URI, so the app sees sandbox
			// paths rather than host paths.
			var absoluteUriWithSimulatedPathPrefix = utils.ReplaceRootPathWithSimulatedPathPrefix(pathUri.AbsoluteUri);
			// The escaped segments are decoded, so for example "%20" becomes a space in the paths
			// given to the entry.
			var fullPathWithoutSimulatedPrefix = utils.UnescapeUriDataString(pathUri.AbsolutePath);
			var fullPath = utils.UnescapeUriDataString(absoluteUriWithSimulatedPathPrefix);
			// The entry carries both the raw path and the prefixed path, plus the storage display
			// name and the legacy-plugin flag taken from utils.
			return new CordovaDirectoryEntry(name, fullPathWithoutSimulatedPrefix, fullPath, storageType.GetDisplayName(), utils.IsLegacyCordovaFilePluginVersion);
		}

		/// <summary>
		/// Creates a new cordova file entry. The storage type is inferred based on where the physical location of the file resides.
		/// </summary>
		/// <param name="utils">Used for all underlying hierarchical functionality.</param>
		/// <param name="name">The name of the file entry. (Usually this is the name of the file)</param>
		/// <param name="pathUri">The uri which represents the qualified location of the file entry.</param>
		/// <returns>A new instance of <see cref="CordovaFileEntry"/> populated with appropriate values.</returns>
		public static CordovaFileEntry CreateFileEntry(this ICordovaFileObjectsUtils utils, string name, Uri pathUri)
		{
			// This mirrors CreateDirectoryEntry: the storage type comes from the absolute path
			// when the caller does not give one.
			var storageType = utils.GetStorageTypeOrDefault(pathUri.AbsolutePath);
			return utils.CreateFileEntry(name, pathUri, storageType);
		}

		/// <summary>
		/// Creates a new cordova file entry.
		/// </summary>
		/// <param name="utils">Used for all underlying hierarchical functionality.</param>
		/// <param name="name">The name of the file entry. (Usually this is the name of the file)</param>
		/// <param name="pathUri">The uri which represents the qualified location of the file entry.</param>
		/// <param name="storageType">The type of the storage which owns the file.</param>
		/// <returns>A new instance of <see cref="CordovaFileEntry"/> populated with appropriate values.</returns>
		public static CordovaFileEntry CreateFileEntry(this ICordovaFileObjectsUtils utils, string name, Uri pathUri, StorageType storageType)
		{
			// The steps match the directory version so that file and directory entries build their
			// paths the same way.
			var absoluteUriWithSimulatedPathPrefix = utils.ReplaceRootPathWithSimulatedPathPrefix(pathUri.AbsoluteUri);
			var fullPathWithoutSimulatedPrefix = utils.UnescapeUriDataString(pathUri.AbsolutePath);
			var fullPath = utils.UnescapeUriDataString(absoluteUriWithSimulatedPathPrefix);
			return new CordovaFileEntry(name, fullPathWithoutSimulatedPrefix, fullPath, storageType.GetDisplayName(), utils.IsLegacyCordovaFilePluginVersion);
		}
	}
}
