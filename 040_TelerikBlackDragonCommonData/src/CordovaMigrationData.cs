using System;
using System.Collections.Generic;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data
{
    public class CordovaMigrationData
    {
        /// <summary>
        /// A public field, unlike the other members, which are properties.
        /// </summary>
        public string CorePluginRegex;

        /// <summary>
        /// Information about plugin renames in the different cordova versions.
        /// </summary>
        public IEnumerable<CordovaRenamedPlugin> RenamedPlugins { get; set; }

        /// <summary>
        /// The versions of cordova that were used in AppBuilder project versions supported by Platform.
        /// </summary>
        public IEnumerable<Version> SupportedVersions { get; set; }

        /// <summary>
        /// The framework versions of cordova that will can be migrated
        /// </summary>
        public IEnumerable<FrameworkVersion> SupportedFrameworkVersions { get; set; }

        /// <summary>
        /// Information about plugins that had been integrated into Cordova core over time.
        /// </summary>
        public Dictionary<Version, IEnumerable<string>> IntegratedPlugins { get; private set; }

        /// <summary>
        /// IntegratedPlugins has a private setter and starts empty; callers add entries to it.
        /// </summary>
        public CordovaMigrationData()
        {
            IntegratedPlugins = new Dictionary<Version, IEnumerable<string>>();
        }
    }
}
