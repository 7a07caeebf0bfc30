/*
 * Read-only contract over Cordova version metadata: supported and deleted framework versions,
 * per-platform minimum versions and SDK lists, plugin classification by pattern, and rename
 * mappings. CordovaVersionsMetadata implements it from a JSON document.
 */
using System;
using System.Collections.Generic;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Common.CordovaPlugins
{
    public interface ICordovaVersionsMetadata
    {
        IEnumerable<FrameworkVersion> SupportedFrameworkVersions { get; }

        IEnumerable<FrameworkVersion> DeletedFrameworkVersions { get; }

        Version CorePluginsMinimumVersion { get; }

        Version ForceHardwareAccelerationAfter { get; }

        IEnumerable<CordovaRenamedPlugin> RenamedPlugins { get; }

        IDictionary<string, ObsoletedPluginData> ObsoletedIntegratedPlugins { get; }

        bool IsEnabledByDefault(string plugin);

        Version GetMinimumSupportedVersion();

        Version GetMinimumSupportedVersion(DevicePlatform platform);

        IEnumerable<SdkVersion> GetPlatformSdkVersions(DevicePlatform platform);

        CordovaMigrationData GetMigrationData();

        /// <summary>
        /// Maps each plugin name as it exists at sourceVersion to its name at targetVersion, in
        /// either direction. Plugins that were never renamed are absent.
        /// </summary>
        IDictionary<string, string> GetRenamedPlugins(Version sourceVersion, Version targetVersion);

        IEnumerable<DevicePlatform> GetSupportedPlatforms(Version cordovaVersion);

        bool IsCorePlugin(string plugin);

        bool IsMarketplacePlugin(string pluginName);
    }
}
