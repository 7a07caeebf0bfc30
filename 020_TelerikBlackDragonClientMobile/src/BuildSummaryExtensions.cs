/*
 * Extension helpers read one platform's package result from a build summary, check whether its
 * format is the URL format, and parse its package path as a Uri.
 */
using System;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile
{
    public static class BuildSummaryExtensions
    {
        public static PackageBuildResult GetBuiltPackage(this BuildSummary buildSummary, DevicePlatform platform)
        {
            return buildSummary.BuildResultByPlatform[platform];
        }

        public static bool IsUrlPathFormat(this PackageBuildResult packageBuildResult)
        {
            // Compares without regard to case, so a format of "url" or "URL" matches the enum name
            // "Url".
            return string.Equals(packageBuildResult.Format, AcceptResultsEnum.Url.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        public static Uri PackagePathAsUri(this PackageBuildResult packageBuildResult)
        {
            return new Uri(packageBuildResult.PackagePath);
        }
    }
}
