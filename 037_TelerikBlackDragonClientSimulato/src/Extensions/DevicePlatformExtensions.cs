namespace Telerik.BlackDragon.Client.Simulator.Extensions
{
    using System;
    using Telerik.BlackDragon.Common.Data.MobileService;

    /// <summary>
    /// How the simulated device's file system compares paths.
    /// </summary>
    public static class DevicePlatformExtensions
    {
        /// <summary>
        /// iOS and Android devices tell "a.txt" from "A.txt"; Windows Phone does not.
        /// </summary>
        public static bool IsFileSystemCaseSensitive(this DevicePlatform devicePlatform)
        {
            return devicePlatform != DevicePlatform.WP8;
        }

        public static StringComparison GetStringComparisonByPlatformType(this DevicePlatform devicePlatform)
        {
            return devicePlatform.IsFileSystemCaseSensitive() ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
        }
    }
}
