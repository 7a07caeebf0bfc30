/*
 * Helpers over a device definition: one names its platform as text for a given Cordova version,
 * the other gives the real screen size turned to match an orientation.
 */
using System;
using System.Windows;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Simulator
{
    public static class DeviceDefinitionExtensions
    {
        public static string GetDevicePlatformAsString(this ISimulatorDeviceDefinition deviceDefinition, Version cordovaVersion)
        {
            var devicePlatform = deviceDefinition.DevicePlatform;

            // Below VersionConstants.Cordova23 an iOS device reports its DeviceType name instead,
            // so a custom iOS definition gives "Custom"; WP8 gives "Win32NT" whatever the version.
            if (devicePlatform == DevicePlatform.iOS && cordovaVersion < VersionConstants.Cordova23)
            {
                return deviceDefinition.DeviceType.ToString();
            }

            if (devicePlatform == DevicePlatform.WP8)
            {
                return PlatformID.Win32NT.ToString();
            }

            return devicePlatform.ToString();
        }

        public static Size GetRealDeviceSizeForOrientation(this ISimulatorDeviceDefinition device, Orientation orientation)
        {
            // Portrait keeps width and height; any other orientation swaps them, so 320×480
            // becomes 480×320.
            var width = orientation.IsPortrait() ? device.Size.ScreenRealWidth : device.Size.ScreenRealHeight;
            var height = orientation.IsPortrait() ? device.Size.ScreenRealHeight : device.Size.ScreenRealWidth;

            return new Size(width, height);
        }
    }
}
