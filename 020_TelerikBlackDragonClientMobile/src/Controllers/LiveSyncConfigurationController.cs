/*
 * Resets the project's LiveSync settings once the LiveSync registry has no items left. It does
 * this by handling the registry's Unregistered event, which it subscribes to after the imports are
 * filled.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;

using Telerik.BlackDragon.Client.Mobile.Services;

namespace Telerik.BlackDragon.Client.Mobile.Controllers
{
    internal class LiveSyncConfigurationController : IController, IPartImportsSatisfiedNotification
    {
        [Import]
        public ILiveSyncRegistry LiveSyncRegistry { get; set; }

        [Import]
        public ILiveSyncSettingsService SettingsService { get; set; }

        public void OnImportsSatisfied()
        {
            // The subscription is made here because LiveSyncRegistry is set only by import, which
            // has happened by the time this method runs.
            this.LiveSyncRegistry.Unregistered += OnLiveSyncContextUnregistered;
        }

        private void OnLiveSyncContextUnregistered(object sender, EventArgs<ILiveSyncContext> eventArgs)
        {
            if (!this.LiveSyncRegistry.Items.Any())
            {
                SettingsService.ResetProjectLiveSyncSettings();
            }
        }
    }
}
