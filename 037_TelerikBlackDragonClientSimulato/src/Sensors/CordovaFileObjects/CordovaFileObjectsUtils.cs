/*
 * Maps between the simulated Cordova storage paths the app sees and real folders on the host. Each
 * StorageType gets a prefix token built once in the constructor.
 * ReplaceSimulatedPathPrefixWithRealPath swaps a token for the real storage root, and
 * ReplaceRootPathWithSimulatedPathPrefix does the reverse. Storage roots come from the simulator
 * settings and, when unset, are created under the user's documents folder and written back.
 * TryGetStorageTypeFromPath is the shared classifier that several other methods rely on, and
 * existence checks follow the simulated device's case rule.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Simulator.Extensions;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects
{
    [Export(typeof (ICordovaFileObjectsUtils))]
    internal class CordovaFileObjectsUtils : ICordovaFileObjectsUtils
    {
        /// <summary>
        /// Appended to the documents folder, followed by the storage type name, to form a default
        /// storage root.
        /// </summary>
        private const string StorageRootPathSuffix = "Telerik/Welmelin/Simulator/Storage";
        /// <summary>
        /// Formatted with each storage type's display name, giving one token per type of the shape
        /// %simulator_&lt;name&gt;_root%.
        /// </summary>
        private const string SimulatedRootPathPrefixTemplate = "%simulator_{0}_root%";
        /// <summary>
        /// Framework versions up to and including this one count as legacy, since the comparison
        /// below uses &lt;=.
        /// </summary>
        private static readonly Version lastLegacyCordovaVersion = new Version("3.2.0");

        /// <summary>
        /// Holds one entry per StorageType value, mapping it to its prefix token; it is only read
        /// after construction.
        /// </summary>
        private readonly IDictionary<StorageType, string> storageTypeToSimulatedPrefixMap;

        public CordovaFileObjectsUtils()
        {
            var storageTypes = EnumHelper.GetValues<StorageType>();
            this.storageTypeToSimulatedPrefixMap = storageTypes.ToDictionary(x => x,
                                     y => String.Format(SimulatedRootPathPrefixTemplate, y.GetDisplayName()));
        }

        [Import]
        internal SimulatorConfiguration SimulatorConfiguration { get; set; }

        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        [Import]
        public ISimulatorSettings Settings { get; set; }

        [Import]
        public IPathHelper PathHelper { get; set; }

        /// <summary>
        /// Reads SimulatorConfiguration.FrameworkVersion on each access, so it follows the current
        /// configuration.
        /// </summary>
        public bool IsLegacyCordovaFilePluginVersion
        {
            get
            {
                return this.SimulatorConfiguration.FrameworkVersion <= lastLegacyCordovaVersion;
            }
        }

        /// <summary>
        /// For each storage type, looks for a case-insensitive occurrence of its real root, with
        /// the leading '/' removed, and replaces it with that type's token; the first matching type
        /// wins, and the path comes back unchanged when none matches. Each check goes through
        /// GetStorageRoot, which can create and store a default root for that type.
        /// </summary>
        public string ReplaceRootPathWithSimulatedPathPrefix(string path)
        {
            foreach (var storageRootMap in this.storageTypeToSimulatedPrefixMap)
            {
                var storageRoot = this.GetStorageRootAbsolutePath(storageRootMap.Key).TrimStart('/');
                if (path.Contains(storageRoot, StringComparison.OrdinalIgnoreCase))
                {
                    return path.Replace(storageRoot, storageRootMap.Value);
                }
            }

            return path;
        }

        /// <summary>
        /// When the path holds a simulated token, the token is replaced by the real root's absolute
        /// path without its leading '/' and the result is parsed as a Uri. Otherwise the path
        /// itself is parsed, so it must already be an absolute URI or new Uri throws.
        /// </summary>
        public Uri ReplaceSimulatedPathPrefixWithRealPath(string path)
        {
            StorageType storageType;
            bool isSimulated;
            if (this.TryGetStorageTypeFromPath(path, out storageType, out isSimulated))
            {
                if (isSimulated)
                {
                    var storageRoot = this.GetStorageRootAbsolutePath(storageType).TrimStart('/');
                    var simulatedPrefix = this.storageTypeToSimulatedPrefixMap[storageType];
                    return new Uri(path.Replace(simulatedPrefix, storageRoot));
                }
            }

            return new Uri(path);
        }

        /// <summary>
        /// A simulated path is first turned into an unescaped real path. A string that is not a
        /// valid URI gives an empty result, and one that is rooted or starts with a storage root is
        /// returned unescaped. Anything else is treated as relative and joined onto rootFolder's
        /// real absolute path; for example, "docs/a.txt" under the persistent root gives
        /// &lt;root&gt;/docs/a.txt.
        /// </summary>
        public string GetFileOrDirectoryFullPath(string rootFolder, string filePath)
        {
            var path = filePath;
            StorageType pathStorageType;
            bool isSimulatedPathWriteCall;
            if (this.TryGetStorageTypeFromPath(filePath, out pathStorageType, out isSimulatedPathWriteCall))
            {
                if (isSimulatedPathWriteCall)
                {
                    path = Uri.UnescapeDataString(this.ReplaceSimulatedPathPrefixWithRealPath(filePath).AbsolutePath);
                }
            }

            Uri uri;
            if (!Uri.TryCreate(path, UriKind.RelativeOrAbsolute, out uri))
            {
                return String.Empty;
            }

            // Absolute URIs contribute their path part; relative strings are used exactly as
            // given.
            var pathOrAbsolutePath = uri.IsAbsoluteUri ? uri.AbsolutePath : uri.OriginalString;

            if (this.IsPathContainingAbsoluteRootPath(pathOrAbsolutePath))
            {
                return Uri.UnescapeDataString(pathOrAbsolutePath);
            }

            var rootPathUri = this.ReplaceSimulatedPathPrefixWithRealPath(rootFolder);
            var combinatedPath = CordovaFileObjectsHelper.CombinePaths(rootPathUri.AbsolutePath, pathOrAbsolutePath);
            return this.UnescapeUriDataString(combinatedPath);
        }

        /// <summary>
        /// The case rule of the simulated device platform, used by the classification and root
        /// comparisons.
        /// </summary>
        public StringComparison GetStringComparisonByCurrentDeviceType()
        {
            return this.Settings.DevicePlatform.GetStringComparisonByPlatformType();
        }

        /// <summary>
        /// Reads the configured root. When no value is set, a default folder is computed and saved
        /// to settings so later calls return the same root. The trailing directory separator is
        /// removed.
        /// </summary>
        public string GetStorageRoot(StorageType storageType = StorageType.Persistent)
        {
            var storageRoot = this.Settings.GetFileStorageSettingValue(storageType);
            if (String.IsNullOrEmpty(storageRoot))
            {
                storageRoot = GetDefaultStorageRootFolder(storageType);
                this.Settings.SetFileStorageSettingValue(storageType, storageRoot);
            }

            return storageRoot.TrimEnd(Path.DirectorySeparatorChar);
        }

        public string GetStorageRootAbsolutePath(StorageType storageType)
        {
            // AbsolutePath gives the root in URI form, with '/' separators and escaped characters
            // such as %20 for spaces, which is why callers unescape results built from it.
            var rootUri = new Uri(this.GetStorageRoot(storageType));
            return rootUri.AbsolutePath;
        }

        /// <summary>
        /// On case-insensitive devices plain existence is enough. On case-sensitive ones an
        /// existing directory must also match the on-disk casing, so a request for "Docs" fails
        /// when the folder is "docs".
        /// </summary>
        public bool DirectoryExistsPlatformSpecific(string directoryPath)
        {
            var directoryExists = this.FileSystemHelper.DirectoryExists(directoryPath);
            if (directoryExists && this.IsFileSystemCaseSensitive())
            {
                return this.PathExistsCaseSensitive(directoryPath);
            }
            else
            {
                return directoryExists;
            }
        }

        /// <summary>
        /// Applies the same casing rule as DirectoryExistsPlatformSpecific, to files.
        /// </summary>
        public bool FileExistsPlatformSpecific(string filePath)
        {
            var fileExists = this.FileSystemHelper.FileExists(filePath);

            if (fileExists && this.IsFileSystemCaseSensitive())
            {
                return this.PathExistsCaseSensitive(filePath);
            }
            else
            {
                return fileExists;
            }
        }

        /// <summary>
        /// For each storage type, a path containing its simulated token anywhere gives that type
        /// with isSimulated true, and a path starting with its real root absolute path gives that
        /// type with isSimulated false; the first hit wins. Without a match it returns false, with
        /// Persistent and false in the outputs.
        /// </summary>
        public bool TryGetStorageTypeFromPath(string path, out StorageType storageType, out bool isSimulated)
        {
            storageType = StorageType.Persistent;
            isSimulated = false;

            var stringComparison = this.GetStringComparisonByCurrentDeviceType();

            foreach (var storagePrefix in this.storageTypeToSimulatedPrefixMap)
            {
                if (path.Contains(storagePrefix.Value, stringComparison))
                {
                    storageType = storagePrefix.Key;
                    isSimulated = true;
                    return true;
                }

                var storageAbsolutePath = this.GetStorageRootAbsolutePath(storagePrefix.Key);
                if (path.StartsWith(storageAbsolutePath, stringComparison))
                {
                    storageType = storagePrefix.Key;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the type of the storage or returns <see cref="StorageType.Persistent"/> if the storage type cannot be determined
        /// </summary>
        public StorageType GetStorageTypeOrDefault(string path)
        {
            StorageType storageType;
            bool isSimulated;

            if (this.TryGetStorageTypeFromPath(path, out storageType, out isSimulated))
            {
                return storageType;
            }

            return StorageType.Persistent;
        }

        /// <summary>
        /// The path must be an absolute URI. After trailing '/' is trimmed from its path part, a
        /// simulated path is a root only when it equals '/' plus the token, and a real one only
        /// when it equals the storage root absolute path; for example, &lt;root&gt;/ is a root and
        /// &lt;root&gt;/sub is not.
        /// </summary>
        public bool IsStorageRootFolder(string path)
        {
            var uri = new Uri(path);
            var trimmedUriPath = uri.AbsolutePath.TrimEnd('/');

            StorageType pathStorageType;
            bool isSimulatedPath;
            if (this.TryGetStorageTypeFromPath(trimmedUriPath, out pathStorageType, out isSimulatedPath))
            {
                var stringComparison = this.GetStringComparisonByCurrentDeviceType();

                if (isSimulatedPath)
                {
                    var simulatedPrefix = this.storageTypeToSimulatedPrefixMap[pathStorageType];
                    return trimmedUriPath.Equals('/' + simulatedPrefix, stringComparison);
                }
                else
                {
                    var rootPath = this.GetStorageRootAbsolutePath(pathStorageType);
                    return trimmedUriPath.Equals(rootPath, stringComparison);
                }
            }

            return false;
        }

        /// <summary>
        /// Normally a plain unescape. If that throws and the data is a simulated path, the text up
        /// to the end of the token is kept as is and only the rest is unescaped, since the token
        /// itself contains '%' characters that are not escape sequences. Data that is not simulated
        /// rethrows the original exception.
        /// </summary>
        public string UnescapeUriDataString(string data)
        {
            var storageType = StorageType.Persistent;
            try
            {
                var unescapedData = Uri.UnescapeDataString(data);
                return unescapedData;
            }
            catch (UriFormatException)
            {
                bool isSimulated;
                var gotStorageType = this.TryGetStorageTypeFromPath(data, out storageType, out isSimulated);
                if (!gotStorageType || !isSimulated)
                {
                    throw;
                }
            }

            var simulatedPrefix = this.storageTypeToSimulatedPrefixMap[storageType];
            var relevantPartStart = data.IndexOf(simulatedPrefix) + simulatedPrefix.Length;
            var relevantPart = data.Substring(relevantPartStart);
            var unescapedPath = Uri.UnescapeDataString(relevantPart);

            var ambiguousPath = data.Substring(0, relevantPartStart) + unescapedPath;
            return ambiguousPath;
        }

        /// <summary>
        /// Asks the simulated device platform, not the host, whether names that differ only by case
        /// are distinct.
        /// </summary>
        private bool IsFileSystemCaseSensitive()
        {
            var devicePlatform = this.Settings.DevicePlatform;
            return devicePlatform.IsFileSystemCaseSensitive();
        }

        /// <summary>
        /// Builds &lt;documents&gt;/&lt;StorageRootPathSuffix&gt;/&lt;type name&gt; with a trailing
        /// separator, for example ending in Storage/Temporary\ for Temporary, and normalizes it
        /// through Uri.LocalPath.
        /// </summary>
        private string GetDefaultStorageRootFolder(StorageType storageType)
        {
            var myDocumentsFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            string rootFolder = Path.Combine(myDocumentsFolder, StorageRootPathSuffix, storageType.ToString()) + Path.DirectorySeparatorChar;

            var uri = new Uri(rootFolder);
            return uri.LocalPath;
        }

        /// <summary>
        /// True when the path starts with any storage type's real root absolute path, or when
        /// Path.IsPathRooted accepts it.
        /// </summary>
        private bool IsPathContainingAbsoluteRootPath(string path)
        {
            var stringComparison = this.GetStringComparisonByCurrentDeviceType();
            return storageTypeToSimulatedPrefixMap.Keys.Any(x => path.StartsWith(this.GetStorageRootAbsolutePath(x), stringComparison)) ||
                     Path.IsPathRooted(path);
        }

        /// <summary>
        /// Compares the requested path with the casing that PathHelper.GetPhysicalPath reports, and
        /// returns false when that lookup yields nothing. Both paths are first stripped of a
        /// persistent or temporary storage root matched ignoring case, and the remainders must
        /// match ordinally, so only casing below the root is checked.
        /// </summary>
        private bool PathExistsCaseSensitive(string path)
        {
            string actualCasingPath = this.PathHelper.GetPhysicalPath(path);

            if (String.IsNullOrEmpty(actualCasingPath))
            {
                return false;
            }

            var strippedPath = this.StripRootPathFromPath(path);
            var strippedActualCasingPath = this.StripRootPathFromPath(actualCasingPath);

            return strippedPath.Equals(strippedActualCasingPath, StringComparison.Ordinal);
        }

        /// <summary>
        /// Only the Persistent and Temporary roots are removed, checked in that order and ignoring
        /// case; other paths come back whole.
        /// </summary>
        private string StripRootPathFromPath(string path)
        {
            string localStoragePath = this.GetStorageRoot(StorageType.Persistent);
            if (path.IndexOf(localStoragePath, 0, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return path.Substring(localStoragePath.Length);
            }

            string temporaryStoragePath = this.GetStorageRoot(StorageType.Temporary);
            if (path.IndexOf(temporaryStoragePath, 0, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return path.Substring(temporaryStoragePath.Length);
            }

            return path;
        }
    }

    /// <summary>
    /// The contract exported by CordovaFileObjectsUtils and imported by the file handlers.
    /// </summary>
    public interface ICordovaFileObjectsUtils
    {
        bool IsLegacyCordovaFilePluginVersion { get; }
        string ReplaceRootPathWithSimulatedPathPrefix(string path);

        Uri ReplaceSimulatedPathPrefixWithRealPath(string path);

        string GetFileOrDirectoryFullPath(string rootFolder, string filePath);
        StringComparison GetStringComparisonByCurrentDeviceType();

        string GetStorageRoot(StorageType storageType = StorageType.Persistent);

        string GetStorageRootAbsolutePath(StorageType storageType);

        bool DirectoryExistsPlatformSpecific(string directoryPath);

        bool FileExistsPlatformSpecific(string filePath);

        bool TryGetStorageTypeFromPath(string path, out StorageType storageType, out bool isSimulated);

        StorageType GetStorageTypeOrDefault(string path);
        bool IsStorageRootFolder(string path);

        string UnescapeUriDataString(string data);
    }

    /// <summary>
    /// The display names of these members feed the simulated path tokens built in
    /// CordovaFileObjectsUtils.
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
