/*
 * Extension methods that turn the metadata from INativeScriptMetadataService into values for
 * presenting versions: warning texts for the current version, a selectable version list and the
 * lowest supported version. Each call fetches the metadata again through GetFrameworkMetadata.
 * When the current version is not supported, the list gains an entry for it labelled Deprecated or
 * Obsolete, so the current version still appears among the choices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Client.Modules.NativeScript.Properties;
using Telerik.BlackDragon.Client.Mobile;

namespace Telerik.BlackDragon.Client.Modules.NativeScript
{
    public static class NativeScriptMetadataServiceExtensions
    {
        private const string DeprecatedVersionSuffix = "Deprecated";
        private const string ObsoleteVersionSuffix = "Obsolete";

        /// <summary>
        /// Iterator method: the metadata is read only when enumeration starts, and a version that
        /// is both deprecated and unsupported yields both warnings in that order.
        /// </summary>
        public static IEnumerable<string> GetWarningsForCurrentVersion(this INativeScriptMetadataService metadataService, Version currentVersion)
        {
            var nsVersionsMetadata = metadataService.GetFrameworkMetadata();
            if (nsVersionsMetadata.IsVersionDeprecated(currentVersion))
            {
                yield return Resources.NativeScriptVersionDeprecatedWarning;
            }

            if (!nsVersionsMetadata.IsVersionSupported(currentVersion))
            {
                yield return Resources.NativeScriptVersionNotSupportedWarning;
            }
        }

        public static IEnumerable<FrameworkVersion> GetSupportedVersions(this INativeScriptMetadataService metadataService, Version currentVersion)
        {
            var nsVersionsMetadata = metadataService.GetFrameworkMetadata();
            var supportedVersions = nsVersionsMetadata.SupportedVersions.ToList<FrameworkVersion>();

            if (!nsVersionsMetadata.IsVersionSupported(currentVersion))
            {
                var frameworkVersion = currentVersion.ToFrameworkVersion();
                // Example: an unsupported current version 1.2.0 that is deprecated gets the
                // display name "1.2.0 - Deprecated"; if not deprecated it becomes "1.2.0 -
                // Obsolete".
                var suffixValue = nsVersionsMetadata.IsVersionDeprecated(currentVersion) ? DeprecatedVersionSuffix : ObsoleteVersionSuffix;
                frameworkVersion.DisplayName = string.Format("{0} - {1}", frameworkVersion.Version.ToString(), suffixValue);
                supportedVersions.Add(frameworkVersion);
            }

            return supportedVersions;
        }

        public static Version GetMinimumSupportedVersion(this INativeScriptMetadataService metadataService)
        {
            var nsVersionsMetadata = metadataService.GetFrameworkMetadata();
            // With no supported versions, LINQ Min over the reference type Version returns null
            // rather than throwing.
            return nsVersionsMetadata.SupportedVersions.Min(c => c.Version);
        }
    }
}
