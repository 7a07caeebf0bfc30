/*
 * Tracks, per device, whether live sync is on, in two independent ways. Project live sync is kept
 * only in memory as a set of disabled device identifiers. Ion live sync is kept in the
 * HubAppDisabledOnDeviceSettings user setting and saved through SettingsService. In both cases a
 * device counts as enabled unless its identifier is in the disabled set. Enable and disable raise
 * the matching event only when the set actually changes, so repeated calls are silent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Tasks;

namespace Telerik.BlackDragon.Client.Mobile.Services
{
    [Export(typeof(ILiveSyncSettingsService))]
    internal class LiveSyncSettingsService : ILiveSyncSettingsService
    {
        /// <summary>
        /// Membership means project live sync is disabled on that device. The set is not persisted,
        /// so it starts empty for each new instance.
        /// </summary>
        private readonly HashSet<string> deviceIdentifiers;

        public LiveSyncSettingsService()
        {
            this.deviceIdentifiers = new HashSet<string>();
        }

        [Import]
        public IUserSettingsService SettingsService { get; set; }

        public event EventHandler<EventArgs<IMobileDevice>> ProjectLiveSyncDisabled;
        public event EventHandler<EventArgs<IMobileDevice>> ProjectLiveSyncEnabled;
        public event EventHandler<EventArgs<IMobileDevice>> IonLiveSyncDisabled;
        public event EventHandler<EventArgs<IMobileDevice>> IonLiveSyncEnabled;

        /// <summary>
        /// Clearing the set re-enables project live sync on every device, but raises no
        /// ProjectLiveSyncEnabled events.
        /// </summary>
        public void ResetProjectLiveSyncSettings()
        {
            this.deviceIdentifiers.Clear();
        }

        /// <summary>
        /// Devices are enabled by default: a new or just-reset service returns true for any
        /// identifier.
        /// </summary>
        public Task<bool> IsProjectLiveSyncEnabledAsync(IMobileDevice mobileDevice)
        {
            var retval = !this.deviceIdentifiers.Contains(mobileDevice.Identifier);

            return TaskHelpers.FromResult(retval);
        }

        public async Task<bool> IsIonLiveSyncEnabledAsync(IMobileDevice mobileDevice)
        {
            // SettingsService must already be imported, or every Ion method fails here.
            var setting = await this.SettingsService.GetSetting<HubAppDisabledOnDeviceSettings>();
            var retval = !setting.DeviceIdentifiers.Contains(mobileDevice.Identifier);

            return retval;
        }

        public Task DisableProjectLiveSyncAsync(IMobileDevice mobileDevice)
        {
            // HashSet.Add returns false when the identifier is already present. For example,
            // disabling device A twice adds it and raises the event the first time, then does
            // nothing the second time.
            if (this.deviceIdentifiers.Add(mobileDevice.Identifier))
            {
                this.RaiseProjectLiveSyncDisabled(mobileDevice);
            }

            return TaskHelpers.Completed();
        }

        public async Task DisableIonLiveSyncAsync(IMobileDevice mobileDevice)
        {
            var setting = await this.SettingsService.GetSetting<HubAppDisabledOnDeviceSettings>();
            // The save is awaited before the event is raised, so handlers run only after
            // persistence succeeds. If the save throws, the identifier is already in the
            // collection but no event is raised.
            if (setting.DeviceIdentifiers.Add(mobileDevice.Identifier))
            {
                await this.SettingsService.SaveSettings();
                this.RaiseIonLiveSyncDisabled(mobileDevice);
            }
        }

        public Task EnableProjectLiveSyncAsync(IMobileDevice mobileDevice)
        {
            // Remove returns false for a device that is not in the set, so enabling an already
            // enabled device raises nothing.
            if (this.deviceIdentifiers.Remove(mobileDevice.Identifier))
            {
                this.RaiseProjectLiveSyncEnabled(mobileDevice);
            }

            return TaskHelpers.Completed();
        }

        public async Task EnableIonLiveSyncAsync(IMobileDevice mobileDevice)
        {
            var setting = await this.SettingsService.GetSetting<HubAppDisabledOnDeviceSettings>();
            // Mirrors DisableIonLiveSyncAsync: it saves and raises the event only when an
            // identifier was actually removed.
            if (setting.DeviceIdentifiers.Remove(mobileDevice.Identifier))
            {
                await this.SettingsService.SaveSettings();
                this.RaiseIonLiveSyncEnabled(mobileDevice);
            }
        }

        private void RaiseProjectLiveSyncDisabled(IMobileDevice mobileDevice)
        {
            // The handler is copied to a local before the null check, so an unsubscribe between
            // the check and the call cannot cause a null invocation.
            var projectLiveSyncDisabled = this.ProjectLiveSyncDisabled;
            if (projectLiveSyncDisabled != null)
            {
                var evtArgs = new EventArgs<IMobileDevice>(mobileDevice);

                projectLiveSyncDisabled(this, evtArgs);
            }
        }

        private void RaiseProjectLiveSyncEnabled(IMobileDevice mobileDevice)
        {
            var projectLiveSyncEnabled = this.ProjectLiveSyncEnabled;
            if (projectLiveSyncEnabled != null)
            {
                var evtArgs = new EventArgs<IMobileDevice>(mobileDevice);

                projectLiveSyncEnabled(this, evtArgs);
            }
        }
        
        private void RaiseIonLiveSyncDisabled(IMobileDevice mobileDevice)
        {
            // The local is named after the project event, but it holds the IonLiveSyncDisabled
            // handlers.
            var projectLiveSyncDisabled = this.IonLiveSyncDisabled;
            if (projectLiveSyncDisabled != null)
            {
                var evtArgs = new EventArgs<IMobileDevice>(mobileDevice);

                projectLiveSyncDisabled(this, evtArgs);
            }
        }

        private void RaiseIonLiveSyncEnabled(IMobileDevice mobileDevice)
        {
            var projectLiveSyncEnabled = this.IonLiveSyncEnabled;
            if (projectLiveSyncEnabled != null)
            {
                var evtArgs = new EventArgs<IMobileDevice>(mobileDevice);

                projectLiveSyncEnabled(this, evtArgs);
            }
        }
    }
}
