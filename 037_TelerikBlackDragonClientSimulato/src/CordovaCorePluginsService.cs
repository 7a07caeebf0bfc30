/*
 * Locates Cordova core plugin files under the configured core plugins directory and hands them to
 * the simulator's resource processors. TryGetCordovaPluginsJS reads the cordova_plugins.js for one
 * platform and version as text. GetPluginAsset opens a file under the version folder as a stream
 * and refuses paths that resolve outside that folder. Both depend on the imported
 * SimulatorConfiguration and IFileSystemHelper being set by composition before the first call.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Simulator
{
    [Export]
    public class CordovaCorePluginsService
    {
        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        [Import]
        public Telerik.BlackDragon.Client.Mobile.SimulatorConfiguration SimulatorConfiguration
        {
            get;
            set;
        }

        /// <summary>
        /// Returns false with an empty string when CorePluginsPath is unset or the file is missing;
        /// for example, platform iOS and version 3.2.0 look up
        /// CorePluginsPath\iOS\3.2.0\cordova_plugins.js.
        /// </summary>
        public bool TryGetCordovaPluginsJS(DevicePlatform platform, Version version, out string cordovaPluginsJS)
        {
            cordovaPluginsJS = string.Empty;

            if (!string.IsNullOrEmpty(this.SimulatorConfiguration.CorePluginsPath))
            {
                string pluginJSFile = Path.Combine(this.SimulatorConfiguration.CorePluginsPath, platform.ToString(), version.ToString(), "cordova_plugins.js");

                if (FileSystemHelper.FileExists(pluginJSFile))
                {
                    cordovaPluginsJS = FileSystemHelper.ReadFileAsText(pluginJSFile);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Here the path is keyed only by version, not by platform. A miss returns Stream.Null
        /// rather than null, and callers compare the result against Stream.Null.
        /// </summary>
        public Stream GetPluginAsset(string pluginLocation, Version version)
        {
            string pluginsRoot = Path.Combine(this.SimulatorConfiguration.CorePluginsPath, version.ToString());
            string pluginPath = Path.Combine(pluginsRoot, pluginLocation);
            if (IsWithinDirectory(pluginsRoot, pluginPath) && FileSystemHelper.FileExists(pluginPath))
            {
                return FileSystemHelper.OpenFile(pluginPath);
            }

            return Stream.Null;
        }

        private static bool IsWithinDirectory(string directory, string path)
        {
            // Trimming and then appending one separator makes the prefix test match whole folder
            // names, so a root of C:\plugins\3.0 does not accept C:\plugins\3.0x\a.js; the
            // comparison ignores case.
            var root = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
