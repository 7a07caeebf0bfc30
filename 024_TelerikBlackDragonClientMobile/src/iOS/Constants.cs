/*
 * Shared string keys for the iOS provisioning category and the commands that import a provision
 * and debug on a device.
 */
namespace Telerik.BlackDragon.Client.Mobile.iOS
{
    public static class Constants
    {
        public const string iOSMobileProvisioningCategory = "iOSMobileProvisioningCategory";

        public const string ImportMobileProvisionCommand = "ImportMobileProvisionCommand";

        public const string DebugOnDeviceCommand = "DebugOnDeviceCommand";
    }
}
