/*
 * Platform properties for WP8: the base source and config files plus framework files, with
 * Platform fixed to WP8.
 */
using System.Collections.Generic;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Common.CordovaPlugins
{
    public class WP8SpecificProperties : PlatformSpecificPropertiesBase
    {
        public IEnumerable<FrameworkSourceFile> FrameworkFiles { get; set; }

        public override DevicePlatform Platform
        {
            get
            {
                return DevicePlatform.WP8;
            }
        }
    }
}
