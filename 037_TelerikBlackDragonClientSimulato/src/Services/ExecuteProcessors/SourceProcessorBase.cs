/*
 * Base class for source processors that resolve page resources to streams from the simulator's
 * local base folder. GetLocalContent prefers a platform-specific, then a configuration-specific
 * variant of the requested file, and returns Stream.Null when the resolved path lies outside the
 * base folder or the file is missing. On WP8 it also requires the requested path to match the
 * physical path exactly in case. Device, platform and configuration are read from
 * SimulatorLoadService each time, so they follow whichever simulator is currently loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Net;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.Settings;

namespace Telerik.BlackDragon.Client.Simulator.Services.ExecuteProcessors
{
    public abstract class SourceProcessorBase : ISourceProcessor, IOrderable, IIdentifiable
    {
        [Import]
        public SimulatorConfiguration SimulatorConfiguration { get; set; }

        [Import]
        public ISimulatorLoadService SimulatorLoadService { get; set; }

        [Import]
        public IPathHelper PathHelper { get; set; }

        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        public abstract string Identifier { get; }

        /// <summary>
        /// Empty by default, so a processor sets no ordering constraints relative to others unless
        /// it overrides these.
        /// </summary>
        public virtual IEnumerable<string> ItemsAfter
        {
            get { return Enumerable.Empty<string>(); }
        }

        public virtual IEnumerable<string> ItemsBefore
        {
            get { return Enumerable.Empty<string>(); }
        }

        protected ISimulatorDeviceDefinition DeviceDefinition
        {
            get { return this.SimulatorLoadService.DeviceDefinition; }
        }

        private string TargetConfiguration
        {
            get { return this.SimulatorLoadService.TargetConfiguration; }
        }

        private DevicePlatform TargetPlatform
        {
            get { return this.SimulatorLoadService.DeviceDefinition.DevicePlatform; }
        }

        public abstract bool TryProcess(string resourceName, out HttpStatusCode statusCode, out Stream content);

        protected Stream GetLocalContent(string localResourceName)
        {
            var absolutePath = GetFileAbsolutePath(localResourceName);

            // A trailing separator is forced so a sibling folder sharing the prefix fails the
            // check. For example, base "C:\app" becomes "C:\app\", and "C:\app2\x.js" does not
            // start with it.
            var baseFullPath = Path.GetFullPath(SimulatorConfiguration.BasePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!Path.GetFullPath(absolutePath).StartsWith(baseFullPath, StringComparison.OrdinalIgnoreCase))
            {
                return Stream.Null;
            }

            if (!FileSystemHelper.FileExists(absolutePath))
            {
                return Stream.Null;
            }

            if (this.TargetPlatform == DevicePlatform.WP8)
            {
                return GetFileContentsCaseSensitive(absolutePath);
            }
            else
            {
                // Opening retries up to 10 times.
                return FileSystemHelper.TryOpenFileForReading(absolutePath, maxTries: 10);
            }
        }

        /// <summary>
        /// Tries the file name with the platform target appended, then with the configuration
        /// target appended, in the same directory. It falls back to the plain path without checking
        /// that it exists, which GetLocalContent does afterwards.
        /// </summary>
        private string GetFileAbsolutePath(string localResourceName)
        {
            var resourcesFullPath = Path.Combine(SimulatorConfiguration.BasePath, localResourceName);
            var resourceDirectory = Path.GetDirectoryName(localResourceName);
            var resourceFileName = Path.GetFileName(localResourceName);
            var platformTargetFileName = TargetHelper.AppendTarget(resourceFileName, this.TargetPlatform);
            var configTargetFileName = TargetHelper.AppendTarget(resourceFileName, this.TargetConfiguration);
            var platformTargetResourceFullPath = Path.Combine(SimulatorConfiguration.BasePath, resourceDirectory, platformTargetFileName);
            var configTargetResourceFullPath = Path.Combine(SimulatorConfiguration.BasePath, resourceDirectory, configTargetFileName);
            if (FileSystemHelper.FileExists(platformTargetResourceFullPath))
            {
                return platformTargetResourceFullPath;
            }
            if (FileSystemHelper.FileExists(configTargetResourceFullPath))
            {
                return configTargetResourceFullPath;
            }
            return resourcesFullPath;
        }

        /// <summary>
        /// Both paths are cut to their part after BasePath and have platform and configuration
        /// targets stripped, so a served target variant still compares equal to the plain request.
        /// The == comparison is ordinal and case-sensitive, so any casing difference from the path
        /// that PathHelper reports yields Stream.Null. The Substring calls assume both paths start
        /// with BasePath.
        /// </summary>
        private Stream GetFileContentsCaseSensitive(string requestedAbsolutePath)
        {
            var physicalPath = this.PathHelper.GetPhysicalPath(requestedAbsolutePath);

            if (!string.IsNullOrEmpty(physicalPath))
            {
                var physicalPathRelativelyToPath = physicalPath.Substring(SimulatorConfiguration.BasePath.Length);
                physicalPathRelativelyToPath = TargetHelper.StripTarget(physicalPathRelativelyToPath, this.TargetPlatform);
                physicalPathRelativelyToPath = TargetHelper.StripTarget(physicalPathRelativelyToPath, this.TargetConfiguration);

                var requestedPathRelativelyToPath = requestedAbsolutePath.Substring(SimulatorConfiguration.BasePath.Length);
                requestedPathRelativelyToPath = TargetHelper.StripTarget(requestedPathRelativelyToPath, this.TargetPlatform);
                requestedPathRelativelyToPath = TargetHelper.StripTarget(requestedPathRelativelyToPath, this.TargetConfiguration);

                if (physicalPathRelativelyToPath == requestedPathRelativelyToPath)
                {
                    return FileSystemHelper.TryOpenFileForReading(requestedAbsolutePath, maxTries: 10);
                }
            }

            return Stream.Null;
        }
    }

}
