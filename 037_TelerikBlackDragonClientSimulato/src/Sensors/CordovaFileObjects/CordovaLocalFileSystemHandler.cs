/*
 * Serves the Cordova file plugin's requestFileSystem and resolveLocalFileSystemURI calls by
 * mapping the app's file URIs onto real folders on disk. Each public method runs its work inside
 * the invocator's ExecuteWithDefaultErrorCode. The lambda either returns a Cordova entry object or
 * throws a CordovaErrorException carrying a CordovaFileError code. Path and storage-root mapping
 * are delegated to the imported CordovaFileObjectsUtils, and disk checks to FileSystemHelper. Both
 * must be set by composition before any call.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects
{
    /// <summary>
    /// Handles Cordova methods that relate to local file system operations.
    /// </summary>
    internal class CordovaLocalFileSystemHandler : ICordovaFileObjectsHandler
    {
        /// <summary>
        /// Gets or sets the <see cref="IFileSystemHelper"/> to use.
        /// </summary>
        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="ICordovaFileObjectsUtils"/> to use.
        /// </summary>
        [Import]
        public ICordovaFileObjectsUtils CordovaFileObjectsUtils { get; set; }

        /// <summary>
        /// Handles the request file system calls.
        /// </summary>
        /// <param name="invocator">The cordova callback invocator object.</param>
        /// <param name="arguments">The request file system arguments.</param>
        [CordovaMethod("requestFileSystem")]
        public void RequestFileSystem(CallbackInvocator invocator, string arguments)
        {
            // The lambda's return value is the result object for the app; failures are signalled
            // by throwing CordovaErrorException rather than calling the invocator directly.
            invocator.ExecuteWithDefaultErrorCode(() =>
            {
                var storageType = CordovaFileObjectsHelper.GetStorageType(arguments);
                // A missing second argument yields default(long), zero, which skips the quota
                // check below.
                var requestedsize = SensorArgumentsHelper.GetArgument<long>(arguments, ArgumentIndex.SecondArgument);

                var storageRootPath = CordovaFileObjectsUtils.GetStorageRoot(storageType);
                // Creates the storage root on first use, so the DirectoryInfo and URI below always
                // describe an existing folder.
                this.FileSystemHelper.EnsureDirectoryExists(storageRootPath);
                var directoryInfo = new DirectoryInfo(storageRootPath);

                // Root.Name is the drive root of the storage folder, for example "C:\" for
                // "C:\sim\persistent", so free space is checked on the drive that will hold the
                // files.
                VerifyRequestedSizeIsAvailable(directoryInfo.Root.Name, requestedsize);

                // Built from a local path, this becomes a file URI of the storage root, used as
                // the file system's root directory entry.
                var simulatedDirectoryPath = new Uri(storageRootPath);

                var root = this.CordovaFileObjectsUtils.CreateDirectoryEntry(directoryInfo.Name, simulatedDirectoryPath, storageType);
                return new CordovaFileSystem(storageType.GetDisplayName(), root);
            }, false);
        }

        [CordovaMethod("resolveLocalFileSystemURI")]
        public void ResolveLocalFileSystemUri(CallbackInvocator invocator, string arguments)
        {
            invocator.ExecuteWithDefaultErrorCode(() =>
            {
                // Query parameters are cut off and leading slashes removed before unescaping. For
                // example, "/C:/x%20y?a=1" becomes "C:/x y".
                var localUri = SensorArgumentsHelper.GetArgument<string>(arguments, ArgumentIndex.FirstArgument).Trim();
                var trimmedLocalUri = RemoveParamsFromPath(localUri).TrimStart('/');
                var uriPath = CordovaFileObjectsUtils.UnescapeUriDataString(trimmedLocalUri);

                Uri uri;
                // Empty or non-absolute input is reported as an encoding error, before any storage
                // lookup is made.
                if (string.IsNullOrEmpty(uriPath) || !Uri.TryCreate(uriPath, UriKind.Absolute, out uri))
                {
                    throw new CordovaErrorException(CordovaFileError.Encoding);
                }

                StorageType storageType;
                bool isRealAbsolutePath;
                bool isKnownPath = CordovaFileObjectsUtils.TryGetStorageTypeFromPath(uriPath, out storageType, out isRealAbsolutePath);

                string simulatedAbsolutePath;
                string simulatedPath;
                // There are three ways to turn the URI into a real path. A real absolute path has
                // its simulated prefix swapped for the real one. A known path is used as is.
                // Anything else is treated as relative to the storage root of the type the lookup
                // produced.
                if (isRealAbsolutePath)
                {
                    var decodedPath = CordovaFileObjectsUtils.UnescapeUriDataString(uri.AbsoluteUri);
                    var normalizedPath = this.CordovaFileObjectsUtils.ReplaceSimulatedPathPrefixWithRealPath(decodedPath);
                    simulatedAbsolutePath = normalizedPath.AbsolutePath;
                }
                else if (isKnownPath)
                {
                    simulatedAbsolutePath = uri.AbsolutePath;
                }
                else
                {
                    var rootPath = CordovaFileObjectsUtils.GetStorageRootAbsolutePath(storageType);
                    simulatedAbsolutePath = CordovaFileObjectsHelper.CombinePaths(rootPath, uri.LocalPath);
                }

                // From this URI the code derives both the returned full path and the URI shown to
                // the app, with the real root replaced by the simulated prefix.
                var realUri = new Uri(CordovaFileObjectsUtils.UnescapeUriDataString(simulatedAbsolutePath));

                var realUriString = CordovaFileObjectsUtils.UnescapeUriDataString(realUri.AbsoluteUri);
                var simulatedUriString = CordovaFileObjectsUtils.ReplaceRootPathWithSimulatedPathPrefix(realUriString);
                var decodedUriPath = CordovaFileObjectsUtils.UnescapeUriDataString(simulatedAbsolutePath);
                var decodedUriString = CordovaFileObjectsUtils.UnescapeUriDataString(simulatedUriString);
                // The trailing separator is trimmed so Path.GetFileName returns the last folder
                // name. For example, "C:\root\dir\" gives "dir" instead of an empty string.
                var localPath = realUri.LocalPath.TrimEnd(Path.DirectorySeparatorChar);
                // Paths that resolve outside the storage root are reported as NotFound, the same
                // as missing items.
                if (!this.IsInsideStorageRoot(localPath, storageType))
                {
                    throw new CordovaErrorException(CordovaFileError.NotFound);
                }

                // A directory is checked first; if a name exists as neither directory nor file,
                // the result is NotFound.
                if (this.FileSystemHelper.DirectoryExists(localPath))
                {
                    string name = Path.GetFileName(localPath);
                    return new CordovaDirectoryEntry(name, decodedUriPath, decodedUriString, storageType.GetDisplayName(), this.CordovaFileObjectsUtils.IsLegacyCordovaFilePluginVersion);
                }
                else if (this.FileSystemHelper.FileExists(localPath))
                {
                    string name = Path.GetFileName(localPath);
                    return new CordovaFileEntry(name, decodedUriPath, decodedUriString, storageType.GetDisplayName(), this.CordovaFileObjectsUtils.IsLegacyCordovaFilePluginVersion);
                }
                else
                {
                    throw new CordovaErrorException(CordovaFileError.NotFound);
                }
            }, false);
        }

        private void VerifyRequestedSizeIsAvailable(string drive, long requestedSize)
        {
            long realFreeSize;
            // The call fails only when all three hold: a positive size was requested, the drive's
            // free space could be read, and that space is smaller than the request. If the free
            // space cannot be read, the request passes.
            if (requestedSize > 0 && this.FileSystemHelper.TryGetDriveAvailableFreeSpace(drive, out realFreeSize) && realFreeSize < requestedSize)
            {
                throw new CordovaErrorException(CordovaFileError.QuotaExceeded);
            }
        }

        /// <summary>
        /// Both paths go through GetFullPath, so ".." segments are resolved before comparing. For
        /// example, "C:\root\..\other" becomes "C:\other" and is rejected.
        /// </summary>
        private bool IsInsideStorageRoot(string path, StorageType storageType)
        {
            var rootPath = Path.GetFullPath(this.CordovaFileObjectsUtils.GetStorageRoot(storageType)).TrimEnd(Path.DirectorySeparatorChar);
            var fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar);
            // The separator appended to the root stops sibling folders from matching. With root
            // "C:\data", "C:\data2\x" fails while "C:\data\x" passes. The comparison ignores case.
            return fullPath.Equals(rootPath, StringComparison.OrdinalIgnoreCase)
                || fullPath.StartsWith(rootPath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Everything from the first '?' on is dropped. For example, "a/b.txt?v=2" gives "a/b.txt",
        /// and a path without '?' is returned unchanged.
        /// </summary>
        private static string RemoveParamsFromPath(string path)
        {
            int paramsStartIndex = path.IndexOf('?');
            return paramsStartIndex < 0 ? path : path.Substring(0, paramsStartIndex);
        }
    }
}
