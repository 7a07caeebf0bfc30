/*
 * Serves the entry-level calls of the simulated Cordova file plugin: metadata, move, copy, remove
 * and parent lookup. Each body runs inside the invocator's ExecuteWithDefaultErrorCode, which
 * receives either the returned value or the thrown CordovaErrorException. Every call first turns
 * the caller's path, which may carry a simulated storage prefix, into a real Uri through the
 * inherited CordovaFileObjectsUtils, then acts on its LocalPath. Move and copy share
 * MoveOrCopyEntry, which checks names and targets before MoveOrCopyEntryCore touches the disk,
 * then builds the returned directory or file entry for the new location.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects
{
    internal class CordovaEntryHandler : CordovaEntryHandlersBase, ICordovaFileObjectsHandler
    {
        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        /// <summary>
        /// Returns only the last write time, taken from DirectoryInfo when the real path is an
        /// existing directory and from FileInfo otherwise.
        /// </summary>
        [CordovaMethod("getMetadata")]
        public void GetMetadata(CallbackInvocator invocator, string arguments)
        {
            invocator.ExecuteWithDefaultErrorCode(() =>
                {
                    var path = SensorArgumentsHelper.GetArgument<string>(arguments, 0);
                    var fullPath = CordovaFileObjectsUtils.ReplaceSimulatedPathPrefixWithRealPath(path);

                    if (FileSystemHelper.DirectoryExists(fullPath.LocalPath))
                    {
                        var directoryInfo = new DirectoryInfo(fullPath.LocalPath);
                        return directoryInfo.LastWriteTime;
                    }
                    else
                    {
                        var fileInfo = new FileInfo(fullPath.LocalPath);
                        return fileInfo.LastWriteTime;
                    }
                });
        }

        /// <summary>
        /// Goes through MoveOrCopyEntry with move set, so the source is gone afterwards and the
        /// result describes the entry at its new place.
        /// </summary>
        [CordovaMethod("moveTo")]
        public void MoveTo(CallbackInvocator invocator, string arguments)
        {
            invocator.ExecuteWithDefaultErrorCode(() => this.MoveOrCopyEntry(arguments, true));
        }

        /// <summary>
        /// Runs the same checks as moveTo but copies instead; a directory copy is made with
        /// overwrite enabled at the target.
        /// </summary>
        [CordovaMethod("copyTo")]
        public void CopyTo(CallbackInvocator invocator, string arguments)
        {
            invocator.ExecuteWithDefaultErrorCode(() => this.MoveOrCopyEntry(arguments, false));
        }

        /// <summary>
        /// Deletes a directory or a file; the storage root itself is refused with
        /// NoModificationAllowed.
        /// </summary>
        [CordovaMethod("remove")]
        public void Remove(CallbackInvocator invocator, string arguments)
        {
            invocator.ExecuteWithDefaultErrorCode(() =>
            {
                var path = SensorArgumentsHelper.GetArgument<string>(arguments, 0);
                var fullPath = CordovaFileObjectsUtils.ReplaceSimulatedPathPrefixWithRealPath(path);

                if (FileSystemHelper.DirectoryExists(fullPath.LocalPath))
                {
                    // The root check uses the original, possibly simulated, path because
                    // IsStorageRootFolder recognizes both the simulated prefix form and the real
                    // root form.
                    if (CordovaFileObjectsUtils.IsStorageRootFolder(path))
                    {
                        throw new CordovaErrorException(CordovaFileError.NoModificationAllowed);
                    }

                    // DirectoryInfo.Delete without the recursive flag throws an IOException for a
                    // non-empty directory, so only empty folders are removed here.
                    new DirectoryInfo(fullPath.LocalPath).Delete();
                }
                else
                {
                    // Anything that is not an existing directory is handed to
                    // FileSystemHelper.Delete as a file.
                    FileSystemHelper.Delete(fullPath.LocalPath);
                }

                // Removal has no payload, so null is the success result.
                return null;
            });
        }

        /// <summary>
        /// Resolves the parent entry through the inherited GetParentDirectory, passing the
        /// unconverted path argument.
        /// </summary>
        [CordovaMethod("getParent")]
        public void GetParent(CallbackInvocator invocator, string arguments)
        {
            invocator.ExecuteWithDefaultErrorCode(() =>
            {
                var path = SensorArgumentsHelper.GetArgument<string>(arguments, 0);
                return this.GetParentDirectory(path);
            });
        }

        /// <summary>
        /// Arguments are source path, target directory and new name, in that order. Checks run in
        /// sequence: name syntax, existence of the source and the target directory, no self or
        /// descendant target, and no folder moved onto a non-empty folder; only after all of them
        /// pass is the disk changed.
        /// </summary>
        private CordovaEntry MoveOrCopyEntry(string arguments, bool move)
        {
            var path = SensorArgumentsHelper.GetArgument<string>(arguments, 0);
            var targetPath = SensorArgumentsHelper.GetArgument<string>(arguments, 1);
            var newName = SensorArgumentsHelper.GetArgument<string>(arguments, 2);

            if (!string.IsNullOrEmpty(newName))
            {
                // The bool result is ignored; the call matters because it throws an Encoding error
                // for any invalid segment of the new name.
                CordovaFileObjectsHelper.IsValidFileSystemName(newName);
            }

            var oldPath = CordovaFileObjectsUtils.ReplaceSimulatedPathPrefixWithRealPath(path);
            var newPath = CordovaFileObjectsUtils.ReplaceSimulatedPathPrefixWithRealPath(targetPath);

            // Both checks follow the device's casing rule, so on a case-sensitive simulated device
            // a source or target that differs only in letter case counts as missing and gives
            // NotFound.
            if (!this.DoesPathExists(oldPath.LocalPath) || 
                !CordovaFileObjectsUtils.DirectoryExistsPlatformSpecific(newPath.LocalPath))
            {
                throw new CordovaErrorException(CordovaFileError.NotFound);
            }

            // Taken before the move or copy, since the source path may no longer exist afterwards.
            bool isDirectory = FileSystemHelper.DirectoryExists(oldPath.LocalPath);

            // Construct full path for the copied/moved folder
            var fullPath = CordovaFileObjectsUtils.UnescapeUriDataString(
                CordovaFileObjectsHelper.CombinePaths(newPath.AbsolutePath, newName));

            // fullPath is the target directory's AbsolutePath joined with the new name and
            // unescaped, so escapes such as %20 become literal again; for example, target
            // .../Persistent with the name "my dir" gives .../Persistent/my dir.
            var newUri = new Uri(fullPath);

            var stringComparison = CordovaFileObjectsUtils.GetStringComparisonByCurrentDeviceType();

            // Rejects a target equal to the source and, for directories, any target directory
            // under the source; for example, moving .../a into .../a/b would place a folder inside
            // itself. Both comparisons use the device's case rule.
            if (newUri.LocalPath.Equals(oldPath.LocalPath, stringComparison) || 
                isDirectory && newPath.LocalPath.StartsWith(oldPath.LocalPath, stringComparison))
            {
                throw new CordovaErrorException(CordovaFileError.InvalidModification);
            }

            if (move && isDirectory && FileSystemHelper.DirectoryExists(newUri.LocalPath) && !FileSystemHelper.IsDirectoryEmpty(newUri.LocalPath))
            {
                // cordova reports an error when moving a folder onto a non empty folder
                throw new CordovaErrorException(CordovaFileError.InvalidModification);
            }

            this.MoveOrCopyEntryCore(move, oldPath, newUri, isDirectory);

            // The returned entry is named after newName and located at newUri.
            return isDirectory
                ? this.CordovaFileObjectsUtils.CreateDirectoryEntry(newName, newUri)
                : this.CordovaFileObjectsUtils.CreateFileEntry(newName, newUri);
        }

        /// <summary>
        /// A move renames files and directories alike; a copy uses a directory copy with overwrite
        /// for folders and a single-file copy otherwise.
        /// </summary>
        private void MoveOrCopyEntryCore(bool move, Uri pathUri, Uri targetPathUri, bool isDirectory)
        {
            if (move)
            {
                this.FileSystemHelper.Rename(pathUri.LocalPath, targetPathUri.LocalPath);
            }
            else
            {
                if (isDirectory)
                {
                    this.FileSystemHelper.CopyDirectory(pathUri.LocalPath, targetPathUri.LocalPath, overwrite: true);
                }
                else
                {
                    this.FileSystemHelper.Copy(pathUri.LocalPath, targetPathUri.LocalPath);
                }
            }
        }

        /// <summary>
        /// True when the path is an existing directory or file under the device's casing rule.
        /// </summary>
        private bool DoesPathExists(string localPath)
        {
            return this.CordovaFileObjectsUtils.DirectoryExistsPlatformSpecific(localPath) ||
                   this.CordovaFileObjectsUtils.FileExistsPlatformSpecific(localPath);
        }
    }
}
