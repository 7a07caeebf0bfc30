/*
 * Lets entry handlers find the directory entry that contains a simulated path. It uses the
 * injected CordovaFileObjectsUtils for path translation, existence checks and entry creation.
 */
namespace Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects
{
    using System;
    using System.ComponentModel.Composition;
    using System.IO;

    using Telerik.BlackDragon.Client.Simulator.Sensors;

    internal abstract class CordovaEntryHandlersBase
    {
        [Import]
        public ICordovaFileObjectsUtils CordovaFileObjectsUtils { get; set; }

        protected CordovaDirectoryEntry GetParentDirectory(string fullPath)
        {
            var url = this.CordovaFileObjectsUtils.ReplaceSimulatedPathPrefixWithRealPath(fullPath);

            bool legacyFileVersionDetected;
            StorageType currentStorageType;
            // The storage type is detected from the real path up front, because both the root case
            // and every entry created below pass it on.
            var isCurrentStorageTypeDetected = this.CordovaFileObjectsUtils
                                                   .TryGetStorageTypeFromPath(url.AbsolutePath, out currentStorageType, out legacyFileVersionDetected); 
            // A storage root is its own parent: the entry carries the storage type's display name
            // and points at the root itself. If the type cannot be detected, this fails with
            // Encoding.
            if (this.CordovaFileObjectsUtils.IsStorageRootFolder(fullPath))
            {
                if (isCurrentStorageTypeDetected == false)
                {
                    throw new CordovaErrorException(CordovaFileError.Encoding);
                }

                return this.CordovaFileObjectsUtils.CreateDirectoryEntry(currentStorageType.GetDisplayName(), url, currentStorageType);
            }

            // Directories are checked before files. Either way the parent comes from the real disk
            // path, and a path that is neither gives NotFound.
            if (this.CordovaFileObjectsUtils.DirectoryExistsPlatformSpecific(url.LocalPath))
            {
                var info = new DirectoryInfo(url.LocalPath);
                var parentUrl = new Uri(info.Parent.FullName);
                return this.CordovaFileObjectsUtils.CreateDirectoryEntry(info.Parent.Name, parentUrl, currentStorageType);
            }

            if (this.CordovaFileObjectsUtils.FileExistsPlatformSpecific(url.LocalPath))
            {
                var parent = new FileInfo(url.LocalPath).Directory;
                var parentUrl = new Uri(parent.FullName);
                return this.CordovaFileObjectsUtils.CreateDirectoryEntry(parent.Name, parentUrl, currentStorageType);
            }

            throw new CordovaErrorException(CordovaFileError.NotFound);
        }
    }
}
