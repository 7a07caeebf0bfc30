/*
 * Declares two ways to find a project's activated device platforms. One works from a project
 * directory reference and the other from the names of its direct descendants.
 */
using System.Collections.Generic;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Modules.Cordova.Services
{
    public interface ICordovaDevicePlatformsHelper
    {
        IEnumerable<DevicePlatform> GetActivatedPlatforms(FileSystemReference projectDirectory);
        IEnumerable<DevicePlatform> GetActivatedPlatforms(IEnumerable<string> directDescendentsNames);
    }
}
