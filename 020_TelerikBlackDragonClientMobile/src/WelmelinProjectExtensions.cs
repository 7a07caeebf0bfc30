/*
 * Picks SDK versions from the ones a project lists for a platform. It can pick by exact version,
 * or by the framework version each SDK version requires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile
{
    public static class WelmelinProjectExtensions
    {
        public static SdkVersion GetPlatformSdkVersion(this IWelmelinProject welmelinProject, DevicePlatform targetPlatform, Version targetVersion)
        {
            var supportedSdkVersions = welmelinProject.GetPlatformSdkVersions(targetPlatform);
            // Gives the default value when no listed version equals targetVersion.
            return supportedSdkVersions
                .FirstOrDefault(supportedVersion => supportedVersion.Version == targetVersion);
        }

        public static SdkVersion GetSupportedSdkVersion(this IWelmelinProject welmelinProject, DevicePlatform targetPlatform, Version frameworkVersion)
        {
            var supportedSdkVersions = welmelinProject.GetSupportedSdkVersions(targetPlatform, frameworkVersion);
            // Takes the last match in listed order. For example, with versions requiring 1.0, 2.0
            // and 3.0 and framework 2.5, the one requiring 2.0 is returned.
            return supportedSdkVersions.LastOrDefault();
        }

        public static IEnumerable<SdkVersion> GetSupportedSdkVersions(this IWelmelinProject welmelinProject, DevicePlatform targetPlatform, Version frameworkVersion)
        {
            var supportedSdkVersions = welmelinProject.GetPlatformSdkVersions(targetPlatform);
            // Keeps versions whose required framework is at or below frameworkVersion.
            return supportedSdkVersions.Where(supportedVersion => supportedVersion.RequiredFrameworkVersion <= frameworkVersion);
        }
    }
}
