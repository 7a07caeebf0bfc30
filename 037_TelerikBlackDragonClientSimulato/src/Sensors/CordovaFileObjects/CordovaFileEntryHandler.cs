/*
 * Answers getFileMetadata. The requested path is mapped to a real path and checked with the
 * device's casing rule. The file is then described as a CordovaFile carrying its name, the
 * requested path, a MIME type from the extension, its last write time and its byte length.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects
{
    internal class CordovaFileEntryHandler : ICordovaFileObjectsHandler
    {
        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        [Import]
        public ICordovaFileObjectsUtils CordovaFileObjectsUtils { get; set; }

        [CordovaMethod("getFileMetadata")]
        public void GetFileMetadata(CallbackInvocator invocator, string arguments)
        {
            invocator.ExecuteWithDefaultErrorCode(() =>
            {
                var fileName = SensorArgumentsHelper.GetArgument<string>(arguments, 0);
                var fullPath = this.CordovaFileObjectsUtils.ReplaceSimulatedPathPrefixWithRealPath(fileName);
                if (this.CordovaFileObjectsUtils.FileExistsPlatformSpecific(fullPath.LocalPath))
                {
                    var fileInfo = new FileInfo(fullPath.LocalPath);
                    // The extension keeps its dot and is lower-cased, so "Photo.JPG" is looked up
                    // as ".jpg".
                    var mimeType = MimeTypeHelper.GetMimeType(fileInfo.Extension.ToLower());
                    return new CordovaFile(fileInfo.Name, fileName, mimeType, fileInfo.LastWriteTime, fileInfo.Length);
                }
                // Reached for a missing file and, on case-sensitive devices, for a path whose
                // letter case differs from the file on disk.
                throw new CordovaErrorException(CordovaFileError.NotFound);
            });
        }
    }
}
