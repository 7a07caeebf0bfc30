/*
 * Plain data record describing one Cordova plugin: identity, version, descriptive text, asset
 * paths, variables and per-platform property sets.
 */
using System.Collections.Generic;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Common.CordovaPlugins
{
    public class CordovaPlugin
    {
        public string Name { get; set; }

        public string Identifier { get; set; }

        public string Version { get; set; }

        public string Description { get; set; }

        public string Url { get; set; }

        public IEnumerable<string> Assets { get; set; }

        /// <summary>
        /// Each entry is a platform-specific subclass such as iOSSpecificProperties.
        /// </summary>
        public IEnumerable<PlatformSpecificPropertiesBase> Platforms { get; set; }

        public IEnumerable<string> Variables { get; set; }
    }
}
