/*
 * Resolves the file path of a simulated device's splash-screen image by joining the project base
 * path, a per-platform App_Resources folder and a platform-specific image name.
 * GetSplashScreenImagePath picks the folder, GetSplashScreenImageName picks and normalizes the
 * file name, and for iOS the name also depends on device type and orientation. Android, iOS and
 * WP8 are the only platforms handled; any other platform, or an iOS device type without a mapping,
 * throws InvalidOperationException.
 */
using System;
using System.IO;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Simulator.SplashScreen
{
    public static class SplashScreenHelper
    {
        public static string GetSplashScreenImagePath(ISimulatorDeviceDefinition currentDeviceInfo, Orientation currentOrientation, string projectBasePath)
        {
            if (currentDeviceInfo == null)
            {
                return string.Empty;
            }

            // An unsupported platform already throws inside GetSplashScreenImageName, before this
            // switch runs.
            string imageRelativePath = GetSplashScreenImageName(currentDeviceInfo, currentOrientation);
            switch (currentDeviceInfo.DevicePlatform)
            {
                case DevicePlatform.Android:
                    return Path.Combine(projectBasePath, "App_Resources", "Android", imageRelativePath);
                case DevicePlatform.iOS:
                    return Path.Combine(projectBasePath, "App_Resources", "iOS", imageRelativePath);
                case DevicePlatform.WP8:
                    return Path.Combine(projectBasePath, "App_Resources", "WP8", imageRelativePath);
                default:
                    throw new InvalidOperationException("Unsupported device type.");
            }
        }

        private static string GetSplashScreenImageName(ISimulatorDeviceDefinition currentDeviceInfo, Orientation currentOrientation)
        {
            string imageRelativePath = string.Empty;
            switch (currentDeviceInfo.DevicePlatform)
            {
                case DevicePlatform.Android:
                    imageRelativePath = SplashScreenConstants.AndroidSplashScreen;
                    break;
                case DevicePlatform.iOS:
                    imageRelativePath = GetiOSSplashScreenImageName(currentDeviceInfo, currentOrientation);
                    break;
                case DevicePlatform.WP8:
                    imageRelativePath = SplashScreenConstants.WP8SplashScreen;
                    break;
                default:
                    throw new InvalidOperationException("Unsupported device type.");
            }

            // Every chosen name, including the Android one that carries a subfolder, goes through
            // PathEx.Normalize before it is combined with the base folder.
            return PathEx.Normalize(imageRelativePath);
        }

        private static string GetiOSSplashScreenImageName(ISimulatorDeviceDefinition currentDeviceInfo, Orientation currentOrientation)
        {
            // Orientation matters only for iPad, iPad Pro, iPhone 6 and iPhone 6 Plus; the iPhone
            // and iPhone 5 types always get their portrait image. Any orientation for which
            // IsPortrait is false selects the landscape image.
            switch (currentDeviceInfo.DeviceType)
            {
                case DeviceType.iPadPro:
                    if (currentOrientation.IsPortrait())
                    {
                        return SplashScreenConstants.iOSSplashScreen.iPadProPortrait;
                    }
                    else
                    {
                        return SplashScreenConstants.iOSSplashScreen.iPadProLandscape;
                    }

                case DeviceType.iPad:
                    if (currentOrientation.IsPortrait())
                    {
                        return SplashScreenConstants.iOSSplashScreen.iPadPortrait;
                    }
                    else
                    {
                        return SplashScreenConstants.iOSSplashScreen.iPadLandscape;
                    }

                case DeviceType.iPhone:
                    return SplashScreenConstants.iOSSplashScreen.iPhonePortrait;

                case DeviceType.iPhone5:
                    return SplashScreenConstants.iOSSplashScreen.iPhone5Portrait;

                case DeviceType.iPhone6:
                    if (currentOrientation.IsPortrait())
                    {
                        return SplashScreenConstants.iOSSplashScreen.iPhone6Portrait;
                    }
                    else
                    {
                        return SplashScreenConstants.iOSSplashScreen.iPhone6Landscape;
                    }

                case DeviceType.iPhone6Plus:
                    if (currentOrientation.IsPortrait())
                    {
                        return SplashScreenConstants.iOSSplashScreen.iPhone6PlusPortrait;
                    }
                    else
                    {
                        return SplashScreenConstants.iOSSplashScreen.iPhone6PlusLandscape;
                    }

                // Other iOS device types throw even though the iOS platform itself is supported,
                // so a newly added DeviceType needs its own case here.
                default:
                    throw new InvalidOperationException("Unsupported device type.");
            }
        }

        /// <summary>
        /// File names are relative to each platform's App_Resources folder; the iOS names are
        /// picked per device type and orientation in GetiOSSplashScreenImageName.
        /// </summary>
        private static class SplashScreenConstants
        {
            public const string AndroidSplashScreen = @"drawable-nodpi\splashscreen.9.png";
            public const string WP8SplashScreen = @"SplashScreenImage.jpg";

            public static class iOSSplashScreen
            {
                public const string iPhonePortrait = @"Default.png";
                public const string iPadPortrait = @"Default-Portrait.png";
                public const string iPadLandscape = @"Default-Landscape@2x.png";
                public const string iPadProPortrait = @"Default-Portrait-1366@2x.png";
                public const string iPadProLandscape = @"Default-Landscape-1366@2x.png";
                public const string iPhone5Portrait = @"Default-568h@2x.png";
                public const string iPhone6Portrait = @"Default-667h.png";
                public const string iPhone6Landscape = @"Default-Landscape-667h.png";
                public const string iPhone6PlusPortrait = @"Default-736h.png";
                public const string iPhone6PlusLandscape = @"Default-Landscape-736h.png";
            }
        }
    }
}
