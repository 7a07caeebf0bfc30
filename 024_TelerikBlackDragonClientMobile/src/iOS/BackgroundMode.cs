using System;
using System.ComponentModel.DataAnnotations;

namespace Telerik.BlackDragon.Client.Mobile.iOS
{
    /// <summary>
    /// Flags enum; values are single bits and may be combined, for example Audio | Fetch is 129.
    /// </summary>
    [Flags]
    public enum BackgroundMode
    {
        None = 0,
        /// <summary>
        /// ShortName holds the exact background mode string written to the app settings.
        /// </summary>
        [Display(ShortName = "audio")]
        Audio = 1 << 0, // Audio
        [Display(ShortName = "location")]
        Location = 1 << 1, // Location updates
        [Display(ShortName = "voip")]
        Voip = 1 << 2, // Voice over IP
        [Display(ShortName = "newsstand-content")]
        NewsstandContent = 1 << 3, // Newsstand downloads
        [Display(ShortName = "external-accessory")]
        ExternalAccessory = 1 << 4, // External accessory communication
        [Display(ShortName = "bluetooth-central")]
        BluetoothCentral = 1 << 5, // Uses Bluetooth LE accessories
        [Display(ShortName = "bluetooth-peripheral")]
        BluetoothPeripheral = 1 << 6, // Acts as a Bluetooth LE accessory
        [Display(ShortName = "fetch")]
        Fetch = 1 << 7, // Background fetch
        /// <summary>
        /// Highest bit in use is 1 &lt;&lt; 8, so the combined value of all modes is 511.
        /// </summary>
        [Display(ShortName = "remote-notification")]
        RemoteNotification = 1 << 8 // Remote notifications
    }
}
