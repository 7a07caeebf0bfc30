/*
 * Tracks feature usage and exceptions through an analytics monitor that is created lazily and
 * started on demand. Each track call first checks the matching flag from the configuration
 * provider. It then awaits a one-time initialization task, which builds the monitor only when a
 * project account code is available, and starts the monitor if it is not running. StopTracking
 * halts the monitor but keeps it, while CloseSession disposes it and resets the lazy task so a
 * later track call builds a new one. A shared lock guards start, stop and disposal.
 */
using System;
using System.ComponentModel.Composition;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Services;
using EQATEC.Analytics.Monitor;

namespace Telerik.BlackDragon.Client.Analytics
{
    [Export(typeof(IAnalyticsService))]
    public class AnalyticsService : IAnalyticsService
    {
        /// <summary>
        /// Guards the monitor field across Start, Stop and Dispose so a close cannot interleave
        /// with a start.
        /// </summary>
        private readonly object syncronizationObject;
        /// <summary>
        /// Lazy makes concurrent first callers share one initialization task; it is replaced after
        /// each session close.
        /// </summary>
        private Lazy<Task> analyticsMonitorInitializeTask;

        private IAnalyticsMonitor analyticsMonitor;

        public AnalyticsService()
        {
            this.syncronizationObject = new object();
            this.analyticsMonitorInitializeTask = new Lazy<Task>(this.InitializeMonitorAsync);
        }

        [Import]
        public ILocalSettingsService LocalSettingsService { get; set; }

        [Import]
        public IAnalyticsConfigurationProvider AnalyticsPropertiesProvider { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        public async Task TrackFeatureUsageAsync(string featureName)
        {
            var isFeatureTrackingEnabled = await this.AnalyticsPropertiesProvider.GetIsFeatureTrackingEnabledAsync();
            if (isFeatureTrackingEnabled)
            {
                var monitor = await this.StartTrackingAsync();
                // Null when no account code was configured, in which case the feature is not
                // tracked.
                if (monitor != null)
                {
                    monitor.TrackFeature(featureName);
                }
            }
        }

        public async Task TrackExceptionAsync(Exception exception, string contextMessage)
        {
            var isExceptionTrackingEnabled = await this.AnalyticsPropertiesProvider.GetIsExceptionTrackingEnabledAsync();
            if (isExceptionTrackingEnabled)
            {
                var monitor = await this.StartTrackingAsync();
                if (monitor != null)
                {
                    monitor.TrackException(exception, contextMessage);
                }
            }
        }

        public void StopTracking()
        {
            lock (this.syncronizationObject)
            {
                if (this.analyticsMonitor != null &&
                    this.analyticsMonitor.Status.IsStarted)
                {
                    this.analyticsMonitor.Stop();
                }
            }
        }

        public void CloseSession()
        {
            lock (this.syncronizationObject)
            {
                if (this.analyticsMonitor != null)
                {
                    this.analyticsMonitor.Dispose();
                    this.analyticsMonitor = null;
                    this.analyticsMonitorInitializeTask = new Lazy<Task>(this.InitializeMonitorAsync);
                }
            }
        }

        private async Task<IAnalyticsMonitor> StartTrackingAsync()
        {
            // Awaiting the shared initialization makes sure the monitor is built, if an account
            // code exists, before the start check below.
            await this.analyticsMonitorInitializeTask.Value;

            try
            {
                lock (this.syncronizationObject)
                {
                    // A monitor halted by StopTracking is restarted here by the next track call.
                    if (this.analyticsMonitor != null && 
                        !this.analyticsMonitor.Status.IsStarted)
                    {
                        this.analyticsMonitor.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                // Starting the monitor might fail, but exceptions should not cause the application to crash
                // Catching all because it might not be an exception that we derive from
                this.Logger.LogSilently(ex);
            }

            return this.analyticsMonitor;
        }

        private async Task InitializeMonitorAsync()
        {
            var projectAccountCode = await this.AnalyticsPropertiesProvider.GetAnalyticsProjectAccountCodeAsync();
            // An empty or missing code leaves the monitor null, and since CloseSession only resets
            // the lazy task when a monitor exists, initialization is not rerun.
            if (!string.IsNullOrEmpty(projectAccountCode))
            {
                var monitorSettings = AnalyticsMonitorFactory.CreateSettings(projectAccountCode);
                monitorSettings.UseSSL = true;                

                var monitor = AnalyticsMonitorFactory.CreateMonitor(monitorSettings);
                // The installation ID comes from local settings, so one install reports under the
                // same identifier across sessions.
                monitor.SetInstallationInfo(this.GetLocalSettings().AnalyticsInstallationID);

                this.analyticsMonitor = monitor;
            }
        }

        private LocalAnalyticsSettings GetLocalSettings()
        {
            var currentSettings = this.LocalSettingsService.GetSetting<LocalAnalyticsSettings>();
            // A missing settings object or an empty ID produces a new GUID, which is saved at once
            // so later runs reuse it.
            if (currentSettings == null || string.IsNullOrEmpty(currentSettings.AnalyticsInstallationID))
            {
                currentSettings = new LocalAnalyticsSettings()
                {
                    AnalyticsInstallationID = Guid.NewGuid().ToString(),
                };

                this.LocalSettingsService.SaveSetting(currentSettings);
            }

            return currentSettings;
        }

        [DataContract]
        private class LocalAnalyticsSettings
        {
            [DataMember]
            public string AnalyticsInstallationID { get; set; }
        }
    }
}
