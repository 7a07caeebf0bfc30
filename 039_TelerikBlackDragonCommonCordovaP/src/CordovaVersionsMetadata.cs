/*
 * Answers questions about supported Cordova versions and plugins from one JSON metadata document.
 * FromJson deserializes the JSON once into a private DTO, and the instance only reads it
 * afterwards. Most members pass stored values through, while the others apply the stored regexes,
 * the per-platform dictionaries and the renamed-plugin list. GetRenamedPlugins walks the
 * version-ordered rename list up or down between two versions and collapses chained renames into
 * one mapping per starting name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Common.CordovaPlugins
{
    public class CordovaVersionsMetadata : ICordovaVersionsMetadata
    {
        /// <summary>
        /// Mirrors the JSON layout, so Json.NET fills each property from the key with the same
        /// name, which by default is matched without regard to case.
        /// </summary>
        private class MetadataDto
        {
            public static MetadataDto ReadFromJsonString(string json)
            {
                return JsonConvert.DeserializeObject<MetadataDto>(json, new VersionJsonConverter());
            }

            public IEnumerable<FrameworkVersion> SupportedVersions { get; set; }

            public IEnumerable<FrameworkVersion> DeletedVersions { get; set; }

            public Version MinimumSupportedVersion { get; set; }

            public Version CorePluginsMinimumVersion { get; set; }

            public Version ForceHardwareAccelerationAfter { get; set; }

            public string DefaultEnabledPluginsIncludeRegex { get; set; }

            public string DefaultEnabledPluginsExcludeRegex { get; set; }

            public string CorePluginRegex { get; set; }

            public IDictionary<DevicePlatform, Version> MinVersionsPerPlatform { get; set; }

            public IDictionary<DevicePlatform, IEnumerable<SdkVersion>> SdkVersionsPerPlatform { get; set; }

            public IEnumerable<CordovaRenamedPlugin> RenamedPlugins { get; set; }

            public IDictionary<string, ObsoletedPluginData> ObsoletedIntegratedPlugins { get; set; }
        }

        private readonly MetadataDto metadata;

        /// <summary>
        /// The constructor is private, so FromJson is the only way to build an instance. A
        /// deserialization error propagates from here and no instance is returned.
        /// </summary>
        private CordovaVersionsMetadata(string metadataJson) 
        {
            this.metadata = MetadataDto.ReadFromJsonString(metadataJson);
        }

        public static CordovaVersionsMetadata FromJson(string metadataJson) 
        {
            return new CordovaVersionsMetadata(metadataJson);
        }

        public IEnumerable<FrameworkVersion> SupportedFrameworkVersions
        {
            get
            {
                return this.metadata.SupportedVersions;
            }
        }

        public IEnumerable<FrameworkVersion> DeletedFrameworkVersions
        {
            get
            {
                return this.metadata.DeletedVersions;
            }
        }

        public Version CorePluginsMinimumVersion 
        {
            get 
            {
                return this.metadata.CorePluginsMinimumVersion;
            }
        }

        public Version ForceHardwareAccelerationAfter
        {
            get 
            {
                return this.metadata.ForceHardwareAccelerationAfter;
            }
        }

        public IEnumerable<CordovaRenamedPlugin> RenamedPlugins 
        {
            get 
            {
                // The list is sorted by Version ascending on every read. The rename walk relies on
                // this order and reverses it for downgrades.
                return this.metadata.RenamedPlugins.OrderBy(x => x.Version);
            }
        }

        public IDictionary<string, ObsoletedPluginData> ObsoletedIntegratedPlugins 
        {
            get 
            {
                return this.metadata.ObsoletedIntegratedPlugins;
            }
        }

        public Version GetMinimumSupportedVersion() 
        {
            return this.metadata.MinimumSupportedVersion;
        }

        public Version GetMinimumSupportedVersion(DevicePlatform platform)
        {
            // A platform with no entry makes the dictionary indexer throw instead of returning a
            // null version.
            return this.metadata.MinVersionsPerPlatform[platform];
        }

        public IEnumerable<SdkVersion> GetPlatformSdkVersions(DevicePlatform platform)
        {
            // Unlike the per-platform minimum version, a missing platform here falls back to an
            // empty sequence.
            return this.metadata.SdkVersionsPerPlatform.GetValueOrDefault(platform, Enumerable.Empty<SdkVersion>());
        }

        public CordovaMigrationData GetMigrationData()
        {
            return new CordovaMigrationData
            {
                RenamedPlugins = this.RenamedPlugins,
                SupportedVersions = this.GetSupportedVersions(),
                SupportedFrameworkVersions = this.SupportedFrameworkVersions,
                CorePluginRegex = this.metadata.CorePluginRegex
            };
        }

        public bool IsCorePlugin(string plugin)
        {
            return Regex.IsMatch(plugin, this.metadata.CorePluginRegex);
        }

        public bool IsMarketplacePlugin(string pluginName)
        {
            // Any '@' marks a marketplace plugin, which matches the '@' suffix that GetPluginsJS
            // strips from folder names.
            return pluginName.Contains('@');
        }

        public IDictionary<string, string> GetRenamedPlugins(Version sourceVersion, Version targetVersion)
        {
            var result = new Dictionary<string, string>();
            foreach (var renamedPair in GetRenamedPluginPairs(sourceVersion, targetVersion)) 
            {
                // If an earlier pair already renamed some plugin to this pair's old name, the
                // chain is extended from that original key. Example: renames A to B at 2.0 and B
                // to C at 3.0, going from 1.0 to 3.5, give pairs (A,B) then (B,C). The second pair
                // finds value B under key A and sets A to C, so the result is {A: C}.
                var renamedPlugin = result.FirstOrDefault(kvp => kvp.Value == renamedPair.Item1);
                if (renamedPlugin.Key != null) 
                {
                    result[renamedPlugin.Key] = renamedPair.Item2;
                } 
                else 
                {
                    result[renamedPair.Item1] = renamedPair.Item2;
                }
            }

            return result;
        }

        public IEnumerable<DevicePlatform> GetSupportedPlatforms(Version cordovaVersion)
        {
            // This is lazy. Every DevicePlatform value is looked up when the result is enumerated,
            // so each value needs an entry in MinVersionsPerPlatform or enumeration throws.
            return EnumHelper.GetValues<DevicePlatform>().Where(platform => this.GetMinimumSupportedVersion(platform) <= cordovaVersion);
        }

        public bool IsEnabledByDefault(string plugin)
        {
            // A plugin is enabled by default only if it matches the include pattern and does not
            // match the exclude pattern.
            return Regex.IsMatch(plugin, this.metadata.DefaultEnabledPluginsIncludeRegex) && !Regex.IsMatch(plugin, this.metadata.DefaultEnabledPluginsExcludeRegex);
        }

        private IEnumerable<Tuple<string, string>> GetRenamedPluginPairs(Version sourceVersion, Version targetVersion)
        {
            // Equal versions give shouldRename false and an empty range, so no pairs are yielded.
            var shouldRename = targetVersion > sourceVersion;
            var versionLowerBound = shouldRename ? sourceVersion : targetVersion;
            var versionUpperBound = shouldRename ? targetVersion : sourceVersion;
            var listOfRenamedPlugins = shouldRename ? this.RenamedPlugins : this.RenamedPlugins.Reverse();
            foreach (var renamedPlugin in listOfRenamedPlugins)
            {
                // The lower bound is exclusive and the upper bound inclusive. A rename at 2.0
                // applies when upgrading from 1.0 to 2.0 but not when starting from 2.0, and it is
                // kept when downgrading to 2.0. A downgrade from 3.5 to 1.0 yields (C,B) then
                // (B,A), with each pair swapped back toward the old name.
                if (versionLowerBound < renamedPlugin.Version && renamedPlugin.Version <= versionUpperBound)
                {
                    yield return shouldRename ? Tuple.Create(renamedPlugin.OldName, renamedPlugin.NewName) : Tuple.Create(renamedPlugin.NewName, renamedPlugin.OldName);
                }
            }
        }
    }
}
