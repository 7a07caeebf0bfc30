/*
 * Answers readEntries by listing one level of the real folder behind a simulated path.
 * Subdirectories come first, then files, each as an entry carrying both its real disk path and its
 * simulated path.
 */
namespace Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.IO;

    using Telerik.BlackDragon.Client.Simulator.Sensors;

    internal class CordovaDirectoryReaderHandler : ICordovaFileObjectsHandler
    {
        [Import]
        public ICordovaFileObjectsUtils CordovaFileObjectsUtils { get; set; }

        [CordovaMethod("readEntries")]
        public void ReadEntries(CallbackInvocator invocator, string arguments)
        {
            invocator.ExecuteWithDefaultErrorCode(() =>
            {
                // Argument 0 is the simulated path of the directory; the children's simulated
                // paths are built from it.
                var fullDirectoryPath = SensorArgumentsHelper.GetArgument<string>(arguments, 0);
                var url = this.CordovaFileObjectsUtils.ReplaceSimulatedPathPrefixWithRealPath(fullDirectoryPath);
                var dirInfo = new DirectoryInfo(url.LocalPath);
                // A missing directory fails with NotFound; an empty one yields an empty list.
                if (!dirInfo.Exists)
                {
                    throw new CordovaErrorException(CordovaFileError.NotFound);
                }

                var list = new List<CordovaEntry>();

                foreach (var directory in dirInfo.GetDirectories())
                {
                    var uri = new Uri(directory.FullName);
                    // The child's simulated path is the parent's path plus the child's name, which
                    // keeps the listing in the simulated namespace.
                    var newFullPath = CordovaFileObjectsHelper.CombinePaths(fullDirectoryPath, directory.Name);
                    // Uri.AbsolutePath percent-escapes characters, so without unescaping a folder
                    // named My Docs would come out as My%20Docs.
                    var unEscapedFullPath = this.CordovaFileObjectsUtils.UnescapeUriDataString(uri.AbsolutePath);
                    var unEscapedNewFullPath = this.CordovaFileObjectsUtils.UnescapeUriDataString(newFullPath);
                    // CordovaEntry decides, from the legacy plugin flag, which of the two paths
                    // lands in fullPath and which in nativeURL.
                    var dirEntry = new CordovaDirectoryEntry(directory.Name, unEscapedFullPath, unEscapedNewFullPath, this.CordovaFileObjectsUtils.IsLegacyCordovaFilePluginVersion);
                    list.Add(dirEntry);
                }

                foreach (var file in dirInfo.GetFiles())
                {
                    var uri = new Uri(file.FullName);
                    var newFullPath = CordovaFileObjectsHelper.CombinePaths(fullDirectoryPath, file.Name);
                    var unEscapedFullPath = this.CordovaFileObjectsUtils.UnescapeUriDataString(uri.AbsolutePath);
                    var unEscapedNewFullPath = this.CordovaFileObjectsUtils.UnescapeUriDataString(newFullPath);
                    var fileEntry = new CordovaFileEntry(file.Name, unEscapedFullPath, unEscapedNewFullPath, this.CordovaFileObjectsUtils.IsLegacyCordovaFilePluginVersion);
                    list.Add(fileEntry);
                }

                return list;
            });
        }
    }
}
