/*
 * Extension helpers over ICordovaVersionsMetadata that check requested Cordova versions and
 * migrate plugin id lists from one version to another. Version checks use System.Version equality,
 * so 3.0 and 3.0.0 count as different versions. Plugin ids may carry a marketplace version after
 * '@', and rename lookups key on the id with that suffix stripped, so one rename entry covers
 * every version of a plugin. MigrateProjectPlugins combines renaming, the target's automatically
 * enabled plugins and marketplace plugins into the plugin list for the target version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Common.CordovaPlugins
{
    public static class CordovaVersionsMetadataExtensions
    {
        /// <summary>
        /// Lower bound for GetVSSupportedVersions. Version treats an unset build number as lower
        /// than 0, so 3.0 falls below this bound while 3.0.0 passes.
        /// </summary>
        public static readonly Version MinimumSupportedVersion = new Version(3, 0, 0);
        public const char MarketplaceVersionSeparator = '@';

        public static IEnumerable<Version> GetSupportedVersions(this ICordovaVersionsMetadata cordova)
        {
            return cordova.SupportedFrameworkVersions.Select(frameworkVersion => frameworkVersion.Version);
        }

        public static IEnumerable<Version> GetDeletedVersions(this ICordovaVersionsMetadata cordova)
        {
            return cordova.DeletedFrameworkVersions.Select(frameworkVersion => frameworkVersion.Version);
        }

        /// <summary>
        /// Throws unless ver equals a supported version; deleted versions fail here but pass
        /// AssertAppBuilderVersion.
        /// </summary>
        public static void AssertSupportedVersion(this ICordovaVersionsMetadata cordova, Version ver)
        {
            if (!cordova.GetSupportedVersions().Contains(ver))
            {
                throw new ArgumentException(string.Format("Unsupported Cordova version {0}", ver));
            }
        }

        public static void AssertAppBuilderVersion(this ICordovaVersionsMetadata cordova, Version ver)
        {
            var cordovaVersions = cordova.GetSupportedVersions().Concat(cordova.GetDeletedVersions());
            if (!cordovaVersions.Contains(ver))
            {
                throw new ArgumentException(string.Format("Unavailable Cordova version {0}", ver));
            }
        }

        /// <summary>
        /// Keeps, in input order, only the plugins for which IsEnabledByDefault returns true.
        /// </summary>
        public static IEnumerable<string> GetAutomaticallyEnabledPlugins(
            this ICordovaVersionsMetadata cordova,
            IEnumerable<string> plugins)
        {
            return plugins.Where(plugin =>
                cordova.IsEnabledByDefault(plugin)
            );
        }

        public static IEnumerable<FrameworkVersion> GetVSSupportedVersions(this ICordovaVersionsMetadata cordova)
        {
            return cordova
                .SupportedFrameworkVersions
                .Where(version => version.Version >= MinimumSupportedVersion);
        }

        /// <summary>
        /// Searches only the supported list and takes the first entry with an equal Version; when
        /// nothing matches, frameworkVersion is null and the result is false.
        /// </summary>
        public static bool TryGetFrameworkVersion(this ICordovaVersionsMetadata cordova, Version version,
                    out FrameworkVersion frameworkVersion)
        {
            frameworkVersion = cordova.SupportedFrameworkVersions.FirstOrDefault(fv => fv.Version == version);
            return frameworkVersion != null;
        }

        /// <summary>
        /// Marketplace plugins are carried over only when the target version is at or above
        /// CorePluginsMinimumVersion.
        /// </summary>
        private static bool IsPluginMarketplaceSupported(this ICordovaVersionsMetadata cordova, Version version)
        {
            return version >= cordova.CorePluginsMinimumVersion;
        }

        public static IDictionary<string, string> GetRenamedPluginIds(this ICordovaVersionsMetadata cordova,
            Version sourceVersion, Version targetVersion)
        {
            return cordova
                .GetRenamedPlugins(sourceVersion, targetVersion)
                .Select(renamed =>
                    new KeyValuePair<string, string>(
                                StripMarketplaceVersion(renamed.Key),
                                StripMarketplaceVersion(renamed.Value)
                            )
                    )
                .Where(renamed => renamed.Key != renamed.Value)
                .ToDictionary(renamed => renamed.Key, renamed => renamed.Value);
        }

        public static IEnumerable<string> MigrateProjectPlugins(this ICordovaVersionsMetadata cordova,
            IEnumerable<string> oldPlugins, Version sourceVersion, Version targetVersion,
            IEnumerable<string> allSourcePlugins, IEnumerable<string> allTargetPlugins)
        {
            // Keys are stripped but values keep any marketplace version, so a renamed plugin comes
            // out as its full target id. Two renames whose keys strip to the same id make
            // ToDictionary throw.
            var renamedPlugins = cordova
                .GetRenamedPlugins(sourceVersion, targetVersion)
                .ToDictionary(
                    item => StripMarketplaceVersion(item.Key),
                    item => item.Value
                );

            // rename the old plugins according to the renamed plugins from the source and target versions
            var migratedOldPlugins = ApplyRenames(
                oldPlugins.Select(plugin => plugin.Replace("org.apache.cordova.core", "org.apache.cordova")), renamedPlugins);

            // default target plugins that were not present (also after renaming) in the source version
            var defaultTargetPluginsForRemoving = cordova.GetAutomaticallyEnabledPlugins(allTargetPlugins)
                                                        .Except(allSourcePlugins.ApplyRenames(renamedPlugins));

            // keep the old plugins available in the target version and add the new default target plugins
            var migratedPlugins = migratedOldPlugins
                                    .Intersect(allTargetPlugins)
                                    .Union(defaultTargetPluginsForRemoving);

            // add the old plugins that are marketplace plugins
            if (cordova.IsPluginMarketplaceSupported(targetVersion))
            {
                // Marketplace plugins come from the renamed old list without being checked against
                // allTargetPlugins. Concat appends them as they are after the intersect/union
                // result.
                var marketplacePlugins = migratedOldPlugins.Where(cordova.IsMarketplacePlugin);
                migratedPlugins = migratedPlugins.Concat(marketplacePlugins);
            }

            return migratedPlugins;
        }

        /// <summary>
        /// Looks up each plugin by its stripped id, passing the plugin itself as the fallback
        /// value, so ids with no rename pass through unchanged in input order.
        /// </summary>
        public static IEnumerable<string> ApplyRenames(this IEnumerable<string> plugins,
            IDictionary<string, string> renamedPlugins)
        {
            return plugins.Select(plugin => renamedPlugins.GetValueOrDefault(StripMarketplaceVersion(plugin), plugin));
        }

        /// <summary>
        /// Returns the ObsoletedBy id recorded for pluginId, or null when the lookup yields no
        /// data.
        /// </summary>
        public static string TryGetObsoletedPluginReplacement(this ICordovaVersionsMetadata cordova, string pluginId)
        {
            var obsoletedPluginData = cordova.ObsoletedIntegratedPlugins.GetValueOrDefault(pluginId);

            return obsoletedPluginData == null ? null : obsoletedPluginData.ObsoletedBy;
        }

        private static string StripMarketplaceVersion(string pluginId)
        {
            var index = pluginId.IndexOf(MarketplaceVersionSeparator);
            if (index < 0) return pluginId;
            return pluginId.Substring(0, index);
        }
    }
}
