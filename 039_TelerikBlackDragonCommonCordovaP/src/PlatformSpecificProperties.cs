/*
 * Data records for a Cordova plugin's per-platform files: source files with a target package,
 * framework files that may be marked custom, config-file edits and obsoletion data. It also holds
 * the abstract platform properties class, which platform subclasses complete.
 */
using System.Collections.Generic;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Common.CordovaPlugins
{
    public class PlatformSourceFile
    {
        public string File { get; set; }

        public string Package { get; set; }
    }

    public class FrameworkSourceFile : PlatformSourceFile
    {
        public bool IsCustom { get; set; }
    }

    public class ObsoletedPluginData
    {
        public string ObsoletedBy { get; set; }
    }

    public class PlatformConfigFile
    {
        public string XPath { get; set; }

        public string TargetFile { get; set; }

        public string AppendInnerXml { get; set; }
    }

    /// <summary>
    /// Each subclass fixes Platform to a constant; PlatformsXmlLoader assigns the file collections.
    /// </summary>
    public abstract class PlatformSpecificPropertiesBase
    {
        public abstract DevicePlatform Platform { get; }

        public IEnumerable<PlatformSourceFile> SourceFiles { get; set; }

        public IEnumerable<PlatformConfigFile> ConfigFiles { get; set; }
    }

    public class AndroidSpecificProperties : PlatformSpecificPropertiesBase
    {
        public override DevicePlatform Platform
        {
            get
            {
                return DevicePlatform.Android;
            }
        }
    }
}
