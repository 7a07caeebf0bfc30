/*
 * Keeps the signed-in user's platform notifications current by fetching a notification summary and
 * handing it to the notification handler. Authentication events drive it. Logging in tells the
 * handler that notifications have started, starts a repeating timer and fetches at once. Each
 * timer tick or account change fetches again. Logging out stops the timer and then tells the
 * handler that notifications have stopped. Fetch failures are only logged, so polling carries on.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Timers;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Modules.AuthenticationModule.Handlers;
using Telerik.BlackDragon.Client.Modules.AuthenticationModule.Services;
using Telerik.BlackDragon.Client.Modules.AuthenticationModule.Properties;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Modules.AuthenticationModule.Controllers
{
    internal class PlatformNotificationsController : IController, IPartImportsSatisfiedNotification
    {
        private const double NotificationPollingInterval = 600000; // 10 minutes.

        private readonly Timer notificationPollingTimer;

        public PlatformNotificationsController()
        {
            this.notificationPollingTimer = new Timer();
            // AutoReset makes the timer fire every interval until it is stopped, rather than only
            // once.
            this.notificationPollingTimer.AutoReset = true;
            this.notificationPollingTimer.Interval = NotificationPollingInterval;
            // Elapsed is wired once for the timer's lifetime, so Start and Stop only switch the
            // ticks on and off.
            this.notificationPollingTimer.Elapsed += this.OnPollingIntervalElapsed;
        }

        [Import]
        public IAuthenticationService AuthenticationService { get; set; }

        [Import]
        public IPlatformNotificationService PlatformNotificationService { get; set; }

        [Import]
        public IPlatformNotificationHandler PlatformNotificationHandler { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        public void OnImportsSatisfied()
        {
            this.AuthenticationService.LoggedIn += this.OnUserLoggedIn;
            this.AuthenticationService.LoggedOut += this.OnUserLoggedOut;
            this.AuthenticationService.AccountChanged += this.OnUserAccountChanged;
        }

        private void OnUserLoggedIn(object sender, EventArgs eventArgs)
        {
            this.StartPlaformNotificationPolling();
            this.UpdatePlatformNotificationsAsync();
        }

        private void OnUserLoggedOut(object sender, EventArgs eventArgs)
        {
            this.StopPlaformNotificationPolling();
        }

        private void OnUserAccountChanged(object sender, EventArgs eventArgs)
        {
            this.UpdatePlatformNotificationsAsync();
        }

        private void OnPollingIntervalElapsed(object sender, ElapsedEventArgs eventArgs)
        {
            this.UpdatePlatformNotificationsAsync();
        }

        private void StartPlaformNotificationPolling()
        {
            this.PlatformNotificationHandler.HandleNotificationsStarted();
            this.notificationPollingTimer.Start();
        }

        private void StopPlaformNotificationPolling()
        {
            this.notificationPollingTimer.Stop();
            this.PlatformNotificationHandler.HandleNotificationsStopped();
        }

        /// <summary>
        /// Callers never await this task, so every exception has to be caught here. On failure the
        /// handler gets nothing new and keeps whatever summary it last received, and the error is
        /// only logged silently.
        /// </summary>
        private async Task UpdatePlatformNotificationsAsync()
        {
            try
            {
                var notificationSummaryData = await this.PlatformNotificationService.GetNotificationSummaryAsync().OnDefaultScheduler();
                this.PlatformNotificationHandler.HandleNotificationsChanged(notificationSummaryData);
            }
            catch (Exception exception)
            {
                this.Logger.LogSilently(string.Format(Resources.PlatformNotificationsErrorFormat, exception.Message));
            }
        }
    }
}
