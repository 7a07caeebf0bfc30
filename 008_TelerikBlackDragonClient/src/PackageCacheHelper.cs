#region Usings

using System;
using System.IO;
using System.Linq;


#endregion Usings

namespace Telerik.BlackDragon.Client
{
    /// <summary>
    /// Provides methods for manipulation of the cache folder.
    /// </summary>
    public static class PackageCacheHelper
    {
        #region Fields

        /// <summary>
        /// Gets the path to the folder containing native code analysis data
        /// </summary>
        public static readonly string CodeAnalysisCacheFolderPath = Path.Combine(FileSystemConstants.LocalApplicationDataFolderPath, "JD.dat");

        /// <summary>
        /// Represents the version of the program. This version is used as suffix for the locally cached resources.
        /// If locally cached resources exist but are with different version, they are removed from the cache.
        /// </summary>
        public static readonly Version AssemblyVersion = typeof(PackageCacheHelper).Assembly.GetName().Version;

        /// <summary>
        /// Gets or sets the name of the local folder that is used for cache purposes 
        /// </summary>
        public static string CacheFolderName { get; private set; }

        private static readonly string localCacheRootFolderPath = Path.Combine(FileSystemConstants.LocalApplicationDataFolderPath, PackageCacheHelper.cacheName);
        private static string cacheFolderPath;
        private static string versionedCacheFolderPath;
        private static string cacheVersionFilePath;

        #endregion Fields

        #region Properties
        const string cacheName = "Cache";
        public const string GraphiteCache = "ice";
        public const string VseCache = "vse";
        public const string SimulatorCache = "sim";
        public const string DebuggerCache= "deb";
        #endregion Properties

        #region Methods

        /// <summary>
        /// Initializes the cache with the specified local cache path.
        /// </summary>
        public static void Initialize(string cacheFolderName)
        {
            // Uses the default root and cleans only when the version differs.
            Initialize(localCacheRootFolderPath, cacheFolderName, false);
        }

        /// <summary>
        /// Initializes the cache with the specified cache root folder path, cache folder name and option to force cleanup of the cache.
        /// </summary>
        public static void Initialize(string cacheRootFolderPath, string cacheFolderName, bool forceClean)
        {
            // Must run before GetCachePath, IsCached or GetCacheVersion. Until then the paths are
            // null and Path.Combine or File.Exists will not work on them.
            CacheFolderName = cacheFolderName;
            cacheFolderPath = Path.Combine(cacheRootFolderPath, cacheFolderName);
            versionedCacheFolderPath = Path.Combine(cacheFolderPath, AssemblyVersion.ToString());
            // The version marker sits beside the per-version folders, not inside them, so deleting
            // cacheFolderPath removes it too.
            cacheVersionFilePath = Path.Combine(cacheFolderPath, ".version");
            InitializeCache(cacheRootFolderPath, forceClean);
        }

        /// <summary>
        /// Deletes the contents of a package-specific cache folder
        /// </summary>
        public static void PurgeCachePath(string packageIdentifier)
        {
            string cachePath = GetCachePath(packageIdentifier);
            if (Directory.Exists(cachePath))
            {
                // Deletes recursively, then recreates the folder empty, so IsCached returns false
                // afterwards.
                Directory.Delete(cachePath, true);
            }
            Directory.CreateDirectory(cachePath);
        }

        /// <summary>
        /// Retrieves the cache path for the specified package
        /// </summary>
        public static string GetCachePath(string packageIdentifier)
        {
            return Path.Combine(versionedCacheFolderPath, packageIdentifier);
        }

        /// <summary>
        /// Checks if the specified package is already cached (i.e. if its folder is not empty)
        /// </summary>
        public static bool IsCached(string packageIdentifier)
        {
            string cachePath = GetCachePath(packageIdentifier);
            // A folder that exists but is empty counts as not cached.
            return Directory.Exists(cachePath) && Directory.EnumerateFileSystemEntries(cachePath).Any();
        }

        /// <summary>
        /// Get the version of the content stored in the cache.
        /// </summary>
        public static Version GetCacheVersion()
        {
            if (File.Exists(cacheVersionFilePath))
            {
                var cacheVersionContent = File.ReadAllText(cacheVersionFilePath);
                Version cacheVersion;
                // A missing, unreadable or malformed marker yields null. Null never equals the
                // current version, so the cache gets cleared.
                return !Version.TryParse(cacheVersionContent, out cacheVersion)
                    ? null
                    : cacheVersion;
            }
            return null;
        }

        private static void SetCurrentVersion()
        {
            try
            {
                // Write failures are ignored. On the next start the marker is then missing or
                // stale, and the cache is cleared again.
                File.WriteAllText(cacheVersionFilePath, AssemblyVersion.ToString());
            }
            catch
            {
            }
        }

        private static void InitializeCache(string cacheRootFolderPath, bool forceClean)
        {
            // The clear must come before writing the marker. Reversed, the check would always find
            // a matching version and never clear.
            ClearCache(cacheRootFolderPath, forceClean);
            SetCurrentVersion();
        }

        private static void ClearCache(string cacheRootFolderPath, bool forceClean)
        {
            try
            {
                // Failures while checking or deleting are swallowed so startup continues. The
                // folders are recreated below regardless.
                ClearCacheIfVersionDiffers(forceClean);
            }
            catch
            {
            }

            // Created from the outermost folder inward.
            CreateDirectory(cacheRootFolderPath);
            CreateDirectory(cacheFolderPath);
            CreateDirectory(versionedCacheFolderPath);
        }

        private static void ClearCacheIfVersionDiffers(bool forceClean)
        {
            if (Directory.Exists(cacheFolderPath))
            {
                var currentVersion = PackageCacheHelper.AssemblyVersion;
                Version versionFromCacheFile = GetCacheVersion();

                // AssemblyVersion is never null here, and Equals(null) is false, so a null cache
                // version always triggers a clean.
                bool versionsAreTheSame = currentVersion.Equals(versionFromCacheFile);
                if (forceClean || !versionsAreTheSame)
                {
                    DeleteDirectory(cacheFolderPath);
                    // The code analysis data is discarded together with the cache whenever the
                    // cache is cleaned.
                    DeleteDirectory(PackageCacheHelper.CodeAnalysisCacheFolderPath);
                }
            }
        }

        private static void DeleteDirectory(string folderPath)
        {
            try
            {
                Directory.Delete(folderPath, true);
            }
            catch
            {
            }
        }

        private static void CreateDirectory(string folderPath)
        {
            try
            {
                Directory.CreateDirectory(folderPath);
            }
            catch
            {
            }
        }

        #endregion
    }
}
