/*
 * Checks for extension updates every 15 minutes, starting as soon as composition has supplied the
 * imports. The first time a check reports updates, it pushes one notification whose action
 * downloads and offers to install them, and polling stops.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading;
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Properties;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Controllers
{
    internal sealed class CheckForUpdatesController : IController, IPartImportsSatisfiedNotification
    {
        private Timer timer;

        [Import]
        public IUpdateService UpdateService { get; set; }

        [Import]
        public INotificationService NotificationService { get; set; }

        [Import]
        public SynchronizationContext SynchronizationContext { get; set; }

        public void OnImportsSatisfied()
        {
            // The timer is created here because its callback uses the imported services, which are
            // only assigned before this notification. A zero due time runs the first check
            // immediately.
            this.timer = new Timer(_ => this.OnTimerTick(), null, TimeSpan.Zero, TimeSpan.FromMinutes(15));
        }

        private void OnTimerTick()
        {
            // Timer callbacks run on a thread-pool thread, so each check is posted to the imported
            // synchronization context before it runs.
            this.SynchronizationContext.Post(_ => this.OnTimerTickCoreAsync(), null);
        }

        // SynchronizationContext.Post requires 'async void'.
        private async void OnTimerTickCoreAsync()
        {
            var updatesAvailable = await this.UpdateService.CheckForUpdatesAsync();
            if (updatesAvailable)
            {
                this.NotificationService.Push(Resources.UpdatesAvailableTitle, Resources.UpdateAvailable, NotificationImage.Extensions, () => UpdateService.DownloadVsixAndPromptToInstallAsync());

                // Don't check for updates anymore.
                this.timer.Dispose();
            }
        }
    }
}
