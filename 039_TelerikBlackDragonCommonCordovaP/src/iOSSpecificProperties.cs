/*
 * iOS variant of the per-platform plugin properties. It lists resource, header and framework files
 * and always reports DevicePlatform.iOS, which ToData copies into a plugin's platform list.
 */
using System.Collections.Generic;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Common.CordovaPlugins
{
    public class iOSSpecificProperties : PlatformSpecificPropertiesBase
    {
        public IEnumerable<PlatformSourceFile> Resources { get; set; }

        public IEnumerable<PlatformSourceFile> HeaderFiles { get; set; }

        public IEnumerable<FrameworkSourceFile> FrameworkFiles { get; set; }

        public override DevicePlatform Platform
        {
            get
            {
                return DevicePlatform.iOS;
            }
        }
    }
}
