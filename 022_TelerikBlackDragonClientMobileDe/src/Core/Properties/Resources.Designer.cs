namespace Telerik.BlackDragon.Client.Mobile.DeviceManagement.Core.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// The strings of Resources.resx beside this file.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                return resourceManager ?? (resourceManager = new ResourceManager("Telerik.BlackDragon.Client.Mobile.DeviceManagement.Core.Properties.Resources", typeof(Resources).Assembly));
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string IonNotInstalled => ResourceManager.GetString("IonNotInstalled", Culture);

        internal static string IonUsbLiveSyncNotSupportedFormat => ResourceManager.GetString("IonUsbLiveSyncNotSupportedFormat", Culture);

        internal static string LiveSyncDisabled => ResourceManager.GetString("LiveSyncDisabled", Culture);

        internal static string LiveSyncEnabled => ResourceManager.GetString("LiveSyncEnabled", Culture);

        internal static string PairedDeviceFound => ResourceManager.GetString("PairedDeviceFound", Culture);

        internal static string PairedDeviceLost => ResourceManager.GetString("PairedDeviceLost", Culture);

        internal static string ProjectNotDeployed => ResourceManager.GetString("ProjectNotDeployed", Culture);
    }
}
