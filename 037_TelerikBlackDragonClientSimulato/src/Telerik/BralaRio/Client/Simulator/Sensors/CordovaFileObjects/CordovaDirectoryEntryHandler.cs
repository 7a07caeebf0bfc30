/*
 * Serves the directory-entry calls of the simulated Cordova file API: getDirectory, getFile and
 * removeRecursively. Each one reads positional JSON arguments, runs through the invocator, signals
 * failure by throwing CordovaErrorException with a file error code, and returns an entry as the
 * success value. getDirectory and getFile resolve a root folder plus a relative path to a full
 * path, apply the create and exclusive flags, and build the result through
 * CordovaFileObjectsUtils. removeRecursively refuses storage roots, looks up the parent entry
 * while the target still exists, and then deletes it.
 */
namespace Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects
{
    using System;
    using System.ComponentModel.Composition;
    using System.IO;

    using Newtonsoft.Json.Linq;

    using Telerik.BlackDragon.Client.Simulator.Sensors;
    using Telerik.BlackDragon.Common.Helpers;

    internal class CordovaDirectoryEntryHandler : CordovaEntryHandlersBase, ICordovaFileObjectsHandler
    {
        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        /// <summary>
        /// Arguments: index 0 is the root folder, 1 the path relative to it, and 2 the flags object
        /// holding create and exclusive.
        /// </summary>
        [CordovaMethod("getDirectory")]
        public void GetDirectory(CallbackInvocator invocator, string arguments)
        {
            invocator.ExecuteWithDefaultErrorCode(() =>
            {
                var rootFolder = SensorArgumentsHelper.GetArgument<string>(arguments, 0);
                var directoryPath = SensorArgumentsHelper.GetArgument<string>(arguments, 1);
                var flagsObject = SensorArgumentsHelper.GetArgument<JObject>(arguments, 2);
                var flags = new CordovaFlags(flagsObject);
                var result = this.GetDirectory(rootFolder, directoryPath, flags);
                return result;
            });
        }

        [CordovaMethod("getFile")]
        public void GetFile(CallbackInvocator invocator, string arguments)
        {
            invocator.ExecuteWithDefaultErrorCode(() =>
            {
                var rootFolder = SensorArgumentsHelper.GetArgument<string>(arguments, 0);
                var filePath = SensorArgumentsHelper.GetArgument<string>(arguments, 1);
                var flagsObject = SensorArgumentsHelper.GetArgument<JObject>(arguments, 2);
                var flags = new CordovaFlags(flagsObject);
                var result = this.GetFile(rootFolder, filePath, flags);
                return result;
            });
        }

        /// <summary>
        /// Argument 0 is the simulated full path; on success the parent directory's entry is
        /// returned, not the removed one.
        /// </summary>
        [CordovaMethod("removeRecursively")]
        public void RemoveRecursively(CallbackInvocator invocator, string arguments)
        {
            invocator.ExecuteWithDefaultErrorCode(() =>
            {
                var fullPath = SensorArgumentsHelper.GetArgument<string>(arguments, 0);
                // A storage root cannot be removed, so it fails with NoModificationAllowed before
                // anything on disk is touched.
                if (this.CordovaFileObjectsUtils.IsStorageRootFolder(fullPath))
                {
                    throw new CordovaErrorException(CordovaFileError.NoModificationAllowed);
                }

                var url = this.CordovaFileObjectsUtils.ReplaceSimulatedPathPrefixWithRealPath(fullPath);
                if (!this.CordovaFileObjectsUtils.DirectoryExistsPlatformSpecific(url.LocalPath))
                {
                    throw new CordovaErrorException(CordovaFileError.NotFound);
                }

                // Must run before Delete: GetParentDirectory throws NotFound when the path is
                // neither an existing directory nor an existing file, which would always be the
                // case after deletion.
                var parentDirEntry = this.GetParentDirectory(fullPath);
                this.FileSystemHelper.Delete(url.LocalPath);

                return parentDirEntry;
            });
        }

        /// <summary>
        /// Outcomes by flags: create with exclusive on an existing directory gives PathExists.
        /// Create alone makes the directory if it is missing and succeeds either way. Without
        /// create, a missing directory gives TypeMismatch when a file has that name, else NotFound.
        /// </summary>
        private CordovaDirectoryEntry GetDirectory(string rootFolder, string directoryPath, CordovaFlags flags)
        {
            CordovaFileObjectsHelper.IsValidFileSystemName(directoryPath);

            string fullPath = this.CordovaFileObjectsUtils.GetFileOrDirectoryFullPath(rootFolder, directoryPath);
            // A null or empty resolved path is reported as NotFound.
            if (string.IsNullOrEmpty(fullPath))
            {
                throw new CordovaErrorException(CordovaFileError.NotFound);
            }

            // fullPath is a URI string; LocalPath turns it into the disk path used for the
            // existence checks and for creation.
            var uri = new Uri(fullPath);
            var dirInfo = new DirectoryInfo(uri.LocalPath);

            if (flags.Create)
            {
                if (flags.Exclusive && this.CordovaFileObjectsUtils.DirectoryExistsPlatformSpecific(dirInfo.FullName))
                {
                    throw new CordovaErrorException(CordovaFileError.PathExists);
                }
                
                this.FileSystemHelper.EnsureDirectoryExists(dirInfo.FullName);
            }
            else
            {
                if (!this.CordovaFileObjectsUtils.DirectoryExistsPlatformSpecific(dirInfo.FullName))
                {
                    var fileExists = this.CordovaFileObjectsUtils.FileExistsPlatformSpecific(dirInfo.FullName);
                    throw new CordovaErrorException(fileExists ? CordovaFileError.TypeMismatch : CordovaFileError.NotFound);
                }
            }

            // The entry is named after the last path segment, e.g. photos for a path ending in
            // /photos.
            var result = this.CordovaFileObjectsUtils.CreateDirectoryEntry(dirInfo.Name, uri);
            return result;
        }

        /// <summary>
        /// Same flag rules as GetDirectory, except that create on a missing file writes it empty,
        /// and create on an existing file without exclusive leaves its contents untouched.
        /// </summary>
        private CordovaFileEntry GetFile(string rootFolder, string filePath, CordovaFlags flags)
        {
            CordovaFileObjectsHelper.IsValidFileSystemName(filePath);

            string fullPath = this.CordovaFileObjectsUtils.GetFileOrDirectoryFullPath(rootFolder, filePath);
            if (string.IsNullOrEmpty(fullPath))
            {
                throw new CordovaErrorException(CordovaFileError.NotFound);
            }

            // A path ending in a separator, such as docs/, has no file name, so it is rejected
            // with Syntax rather than being treated as a directory.
            string fileName = Path.GetFileName(fullPath);
            if (string.IsNullOrEmpty(fileName))
            {
                throw new CordovaErrorException(CordovaFileError.Syntax);
            }

            var uri = new Uri(fullPath);
            // Existence is checked once, up front; both branches below rely on this value rather
            // than checking again.
            var fileExists = this.CordovaFileObjectsUtils.FileExistsPlatformSpecific(uri.LocalPath);

            if (flags.Create)
            {
                if (fileExists)
                {
                    if (flags.Exclusive)
                    {
                        throw new CordovaErrorException(CordovaFileError.PathExists);
                    }
                }
                else
                {
                    // Saving Stream.Null creates a zero-length file.
                    this.FileSystemHelper.Save(uri.LocalPath, Stream.Null);
                }
            }
            else
            {
                if (!fileExists)
                {
                    // A directory at the path means the caller asked for the wrong kind of entry,
                    // hence TypeMismatch instead of NotFound.
                    var dirExists = this.CordovaFileObjectsUtils.DirectoryExistsPlatformSpecific(uri.LocalPath);
                    throw new CordovaErrorException(dirExists ? CordovaFileError.TypeMismatch : CordovaFileError.NotFound);
                }
            }

            var result = this.CordovaFileObjectsUtils.CreateFileEntry(fileName, uri);
            return result;
        }
    }
}
