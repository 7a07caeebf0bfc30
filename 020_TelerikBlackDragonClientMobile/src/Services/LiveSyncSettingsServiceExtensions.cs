/*
 * Maps a boolean toggle onto the matching enable or disable call on ILiveSyncSettingsService for
 * one device, so callers can forward a checkbox-style state without branching themselves.
 */
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Mobile.Services
{
    public static class LiveSyncSettingsServiceExtensions
    {
        /// <summary>
        /// Enables or disables the Project live sync status.
        /// </summary>
        public static Task UpdateProjectLiveSyncStatusAsync(this ILiveSyncSettingsService settingsService, IMobileDevice mobileDevice, bool isEnabled)
        {
            // The settings service's task is returned as is, not awaited here, so any failure
            // surfaces only when the caller awaits it.
            if (isEnabled)
            {
                return settingsService.EnableProjectLiveSyncAsync(mobileDevice);
            }
            else
            {
                return settingsService.DisableProjectLiveSyncAsync(mobileDevice);
            }
        }

        /// <summary>
        /// Enables or disables the Ionic live sync status.
        /// </summary>
        public static Task UpdateIonLiveSyncStatusAsync(this ILiveSyncSettingsService settingsService, IMobileDevice mobileDevice, bool isEnabled)
        {
            // Same mapping as above, for the Ionic live sync calls.
            if (isEnabled)
            {
                return settingsService.EnableIonLiveSyncAsync(mobileDevice);
            }
            else
            {
                return settingsService.DisableIonLiveSyncAsync(mobileDevice);
            }
        }
    }
}
