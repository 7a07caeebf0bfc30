/*
 * Contract for producing the cordova/plugin_list script for one platform from a plugins folder and
 * a set of enabled plugin ids.
 */
using System.Collections.Generic;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Common.CordovaPlugins
{
    public interface ICordovaPluginsHelper
    {
        string GetPluginsJS(string pluginsPath, DevicePlatform platform, IEnumerable<string> enabledPlugins);
    }
}
