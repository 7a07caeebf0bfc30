/*
 * Maps each file storage kind to its own settings property, so callers can read or write a storage
 * folder by kind instead of naming the property. Set and Get switch on the same thirteen kinds and
 * touch the same property for each, so a value written for a kind is read back through that kind.
 * A kind outside these cases is ignored when writing and reads as an empty string. Adding a
 * StorageType member needs a case in both switches, or it falls to these defaults without any
 * error.
 */
namespace Telerik.BlackDragon.Client.Simulator.Extensions
{
    using Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects;

    public static class SimulatorSettingsExtensions
    {
        /// <summary>
        /// Writes the value as given, including null or an empty string; nothing is validated or
        /// combined with other paths.
        /// </summary>
        public static void SetFileStorageSettingValue(this ISimulatorSettings settings, StorageType storageType, string value)
        {
            switch (storageType)
            {
                // Only Persistent and Temporary go to RootFolder properties; every other kind has
                // a Directory property named after it.
                case StorageType.Persistent:
                    settings.FileStoragePersistentRootFolder = value;
                    break;
                // Temporary and TempDirectory are separate kinds with separate properties, so
                // setting one leaves the other unchanged.
                case StorageType.Temporary:
                    settings.FileStorageTemporaryRootFolder = value;
                    break;
                case StorageType.ApplicationDirectory:
                    settings.FileStorageApplicationDirectory = value;
                    break;
                case StorageType.ApplicationStorageDirectory:
                    settings.FileStorageApplicationStorageDirectory = value;
                    break;
                case StorageType.CacheDirectory:
                    settings.FileStorageCacheDirectory = value;
                    break;
                case StorageType.DataDirectory:
                    settings.FileStorageDataDirectory = value;
                    break;
                case StorageType.DocumentsDirectory:
                    settings.FileStorageDocumentsDirectory = value;
                    break;
                case StorageType.ExternalApplicationStorageDirectory:
                    settings.FileStorageExternalApplicationStorageDirectory = value;
                    break;
                case StorageType.ExternalCacheDirectory:
                    settings.FileStorageExternalCacheDirectory = value;
                    break;
                case StorageType.ExternalDataDirectory:
                    settings.FileStorageExternalDataDirectory = value;
                    break;
                case StorageType.ExternalRootDirectory:
                    settings.FileStorageExternalRootDirectory = value;
                    break;
                case StorageType.SyncedDataDirectory:
                    settings.FileStorageSyncedDataDirectory = value;
                    break;
                case StorageType.TempDirectory:
                    settings.FileStorageTempDirectory = value;
                    break;
                // An unknown kind writes nothing, and the caller gets no signal that the value was
                // dropped.
                default:
                    return;
            }
        }

        /// <summary>
        /// Returns the property as is; the empty string from an unknown kind can look the same as a
        /// known kind whose folder is empty.
        /// </summary>
        public static string GetFileStorageSettingValue(this ISimulatorSettings settings, StorageType storageType)
        {
            switch (storageType)
            {
                case StorageType.Persistent:
                    return settings.FileStoragePersistentRootFolder;
                case StorageType.Temporary:
                    return settings.FileStorageTemporaryRootFolder;
                case StorageType.ApplicationDirectory:
                    return settings.FileStorageApplicationDirectory;
                case StorageType.ApplicationStorageDirectory:
                    return settings.FileStorageApplicationStorageDirectory;
                case StorageType.CacheDirectory:
                    return settings.FileStorageCacheDirectory;
                case StorageType.DataDirectory:
                    return settings.FileStorageDataDirectory;
                case StorageType.DocumentsDirectory:
                    return settings.FileStorageDocumentsDirectory;
                case StorageType.ExternalApplicationStorageDirectory:
                    return settings.FileStorageExternalApplicationStorageDirectory;
                case StorageType.ExternalCacheDirectory:
                    return settings.FileStorageExternalCacheDirectory;
                case StorageType.ExternalDataDirectory:
                    return settings.FileStorageExternalDataDirectory;
                case StorageType.ExternalRootDirectory:
                    return settings.FileStorageExternalRootDirectory;
                case StorageType.SyncedDataDirectory:
                    return settings.FileStorageSyncedDataDirectory;
                case StorageType.TempDirectory:
                    return settings.FileStorageTempDirectory;
                // Mirrors the Set default, so reading an unmapped kind does not throw.
                default:
                    return string.Empty;
            }
        }
    }
}
