/*
 * Lists which Cordova files the metadata synchronization base should fetch: one Cordova.js for
 * each version from GetVSSupportedVersions and each platform that version supports. The framework
 * configuration is imported by the name CordovaFrameworkConfiguration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Telerik.BlackDragon.Common.CordovaPlugins;
using Telerik.BlackDragon.Common.Settings;

namespace Telerik.BlackDragon.Client.Mobile
{
    public class CordovaMetadataSynchronizationController : MetadataSynchronizationControllerBase<ICordovaVersionsMetadata>
    {
        [System.ComponentModel.Composition.Import("CordovaFrameworkConfiguration")]
        public override IFrameworkConfiguration FrameworkConfiguration { get; set; }

        protected override IEnumerable<string> GetFilesPathsForSynchronization(ICordovaVersionsMetadata cordova)
        {
            // A version supported on two platforms yields two paths, both under a folder named by
            // that version's ToString. Each file name comes from TargetHelper.AppendTarget applied
            // to Cordova.js and the platform.
            return (from v in
                        cordova
                        .GetVSSupportedVersions()
                        .Select(c => c.Version)
                    from target in
                        cordova.GetSupportedPlatforms(v)
                    select Path.Combine(v.ToString(),
                        TargetHelper.AppendTarget("Cordova.js", target)));
        }
    }
}
