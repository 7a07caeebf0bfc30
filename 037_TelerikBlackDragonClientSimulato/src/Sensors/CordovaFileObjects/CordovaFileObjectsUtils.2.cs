using System;
using System.ComponentModel.DataAnnotations;

namespace Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects
{
    /// <summary>
    /// Converts between the simulated paths the app sees and real paths on disk.
    /// </summary>
    public interface ICordovaFileObjectsUtils
    {
        /// <summary>
        /// Tells the legacy file plugin, whose paths use another format, apart from the current
        /// one.
        /// </summary>
        bool IsLegacyCordovaFilePluginVersion { get; }
        string ReplaceRootPathWithSimulatedPathPrefix(string path);

        Uri ReplaceSimulatedPathPrefixWithRealPath(string path);

        string GetFileOrDirectoryFullPath(string rootFolder, string filePath);
        /// <summary>
        /// Case sensitivity of path comparison follows the device type being simulated.
        /// </summary>
        StringComparison GetStringComparisonByCurrentDeviceType();

        /// <summary>
        /// With no argument the persistent root is returned.
        /// </summary>
        string GetStorageRoot(StorageType storageType = StorageType.Persistent);

        string GetStorageRootAbsolutePath(StorageType storageType);

        bool DirectoryExistsPlatformSpecific(string directoryPath);

        bool FileExistsPlatformSpecific(string filePath);

        /// <summary>
        /// Returns false when the path lies under no storage root; isSimulated tells whether the
        /// path had the simulated prefix.
        /// </summary>
        bool TryGetStorageTypeFromPath(string path, out StorageType storageType, out bool isSimulated);

        StorageType GetStorageTypeOrDefault(string path);
        bool IsStorageRootFolder(string path);

        /// <summary>
        /// Undoes percent escaping in a URI part, such as "%20" becoming a space.
        /// </summary>
        string UnescapeUriDataString(string data);
    }

    /// <summary>
    /// Display Name is the key used for the root in paths; ShortName and Description are text for
    /// the settings pane.
    /// </summary>
    public enum StorageType
    {
        [Display(Name = "persistent", ShortName = "Persistent", Description = "Persistent Storage location")]
        Persistent,

        [Display(Name = "temporary", ShortName = "Temporary", Description = "Temporary Storage location")]
        Temporary,

        [Display(Name = "applicationDirectory", ShortName = "Application Directory", Description = "Read-only directory where the application is installed. (iOS, Android)")]
        ApplicationDirectory,

        [Display(Name = "applicationStorageDirectory", ShortName = "Application Storage Directory", Description = "Root of app's private writable storage. (iOS, Android)")]
        ApplicationStorageDirectory,

        [Display(Name = "dataDirectory", ShortName = "Data Directory", Description = "Where to put app-specific data files. (iOS, Android)")]
        DataDirectory,

        [Display(Name = "cacheDirectory", ShortName = "Cache Directory", Description = "Cached files that should survive app restarts. Apps should not rely on the OS to delete files in here. (iOS, Android)")]
        CacheDirectory,

        [Display(Name = "externalApplicationStorageDirectory", ShortName = "External Application Storage Directory", Description = "Application space on external storage. (iOS, Android)")]
        ExternalApplicationStorageDirectory,

        [Display(Name = "externalDataDirectory", ShortName = "External Data Directory", Description = "Where to put app-specific data files on external storage. (Android)")]
        ExternalDataDirectory,


        [Display(Name = "externalCacheDirectory", ShortName = "External Cache Directory", Description = "Application cache on external storage. (Android)")]
        ExternalCacheDirectory,

        [Display(Name = "externalRootDirectory", ShortName = "External Root Directory", Description = "External storage (SD card) root. (Android)")]
        ExternalRootDirectory,

        [Display(Name = "tempDirectory", ShortName = "Temp Directory", Description = "Temp directory that the OS can clear at will. (iOS)")]
        TempDirectory,

        [Display(Name = "syncedDataDirectory", ShortName = "Synced Data Directory", Description = "Holds app-specific files that should be synced (e.g. to iCloud). (iOS)")]
        SyncedDataDirectory,

        [Display(Name = "documentsDirectory", ShortName = "Documents Directory", Description = "Files private to the app, but that are meaningful to other applciations (e.g. Office files). (iOS)")]
        DocumentsDirectory
    }
}
