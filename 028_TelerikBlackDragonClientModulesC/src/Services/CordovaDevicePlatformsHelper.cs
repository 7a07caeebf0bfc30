using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using Telerik.BlackDragon.Client.IO;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.IO;
using Telerik.BlackDragon.Common.Settings;

namespace Telerik.BlackDragon.Client.Modules.Cordova.Services
{
    /// <summary>
    /// A helper that determines the activated device platforms of Cordova projects.
    /// </summary>
    [Export(typeof(ICordovaDevicePlatformsHelper))]
    public class CordovaDevicePlatformsHelper : ICordovaDevicePlatformsHelper
    {
        /// <summary>
        /// Gets or sets the local storage.
        /// </summary>
        [Import]
        public ILocalStorage LocalStorage { get; set; }

        /// <summary>
        /// Query for activated platforms in the project.
        /// </summary>
        /// <param name="projectDirectory">Project directory to search in.</param>
        /// <returns>
        /// Activated platforms in the given project.
        /// </returns>
        public IEnumerable<DevicePlatform> GetActivatedPlatforms(FileSystemReference projectDirectory)
        {
            // A platform counts as activated when its target-specific cordova.js file exists in
            // the project directory, one existence check per platform value.
            foreach (var platform in EnumHelper.GetValues<DevicePlatform>())
            {
                var platformCordovaJsFileName = TargetHelper.AppendTarget("cordova.js", platform);
                var cordovaJsFilePath = Path.Combine(projectDirectory.Path, platformCordovaJsFileName);
                if (LocalStorage.Exists(FileSystemReference.Create(cordovaJsFilePath)))
                {
                    yield return platform;
                }
            }
        }

        /// <summary>
        /// Query for activated platforms in the project.
        /// </summary>
        /// <param name="directDescendentsNames">Children of the Cordova project directory.</param>
        /// <returns>
        /// Activated platforms in the given project.
        /// </returns>
        public IEnumerable<DevicePlatform> GetActivatedPlatforms(IEnumerable<string> directDescendentsNames)
        {
            // Names are compared ignoring case, and duplicate names collapse into one entry. An
            // empty input yields no platforms.
            var directDescendentsNamesSet = new HashSet<string>(directDescendentsNames, StringComparer.OrdinalIgnoreCase);

            // Uses the same target-suffixed cordova.js rule as the file-system overload, but
            // checks an in-memory name list instead of storage.
            return from platform in EnumHelper.GetValues<DevicePlatform>()
                   where directDescendentsNamesSet.Contains(TargetHelper.AppendTarget("cordova.js", platform))
                   select platform;
        }
    }
}
