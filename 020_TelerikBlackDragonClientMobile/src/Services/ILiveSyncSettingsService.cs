/*
 * Tracks two live sync switches per mobile device, project and Ion. Each switch has an
 * asynchronous query call plus enable and disable calls, and matching enabled and disabled events
 * that carry the device.
 */
using System;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Mobile.Services
{
    public interface ILiveSyncSettingsService
    {
        event EventHandler<EventArgs<IMobileDevice>> ProjectLiveSyncDisabled;
        event EventHandler<EventArgs<IMobileDevice>> ProjectLiveSyncEnabled;

        event EventHandler<EventArgs<IMobileDevice>> IonLiveSyncDisabled;
        event EventHandler<EventArgs<IMobileDevice>> IonLiveSyncEnabled;

        /// <summary>
        /// Resets only the project live sync settings; no Ion counterpart is declared.
        /// </summary>
        void ResetProjectLiveSyncSettings();

        Task<bool> IsProjectLiveSyncEnabledAsync(IMobileDevice mobileDevice);

        Task<bool> IsIonLiveSyncEnabledAsync(IMobileDevice mobileDevice);

        Task DisableProjectLiveSyncAsync(IMobileDevice mobileDevice);

        Task DisableIonLiveSyncAsync(IMobileDevice mobileDevice);

        Task EnableProjectLiveSyncAsync(IMobileDevice mobileDevice);

        Task EnableIonLiveSyncAsync(IMobileDevice mobileDevice);
    }
}
