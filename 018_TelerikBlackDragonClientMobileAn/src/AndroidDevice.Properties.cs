/*
 * Answers which applications are installed on an Android device and builds application objects for
 * them, per project framework. The installed list is held as a cached task that
 * RefreshApplications replaces under a lock, and readers get whichever task is current, so a query
 * made during a refresh waits for the new package list. A LogCat subscription watches for log
 * lines that mark a package change, throttles them, then refreshes the cache and raises the
 * applications-changed notification. Lookups for a specific application first check installation
 * and throw InvalidOperationException when it is absent, then construct a framework-specific
 * wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Extensions;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile.MadBee;
using Telerik.BlackDragon.Client.Mobile.Android.Properties;
using Telerik.BlackDragon.Client.Mobile.WebInspector;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Tasks;

namespace Telerik.BlackDragon.Client.Mobile.Android
{
    public partial class AndroidDevice
    {
        #region Ion applications

        #region Public methods

        public override Task<bool> IsIonApplicationInstalledAsync(ProjectFramework targetFramework)
        {
            string ionApplicationIdentifier;
            // Frameworks without an entry in the static identifier map report false without
            // querying the device.
            if (AndroidDevice.ionApplicationIdentifiers.TryGetValue(targetFramework, out ionApplicationIdentifier))
            {
                return this.IsApplicationInstalledAsync(ionApplicationIdentifier);
            }

            return TaskHelpers.FromResult(false);
        }

        public override async Task<IIonApplication> GetIonApplicationAsync(ProjectFramework targetFramework)
        {
            bool isInstalled = await this.IsIonApplicationInstalledAsync(targetFramework).OnDefaultScheduler();
            if (!isInstalled)
            {
                string errorMessage = string.Format(Resources.IonApplicationNotFoundError, targetFramework, DisplayName);
                throw new InvalidOperationException(errorMessage);
            }

            IIonApplication ionApplication = this.CreateIonApplication(targetFramework);
            return ionApplication;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Maps the two supported frameworks to wrappers bound to this device; any other value
        /// throws NotSupportedException naming the framework and the device.
        /// </summary>
        private IIonApplication CreateIonApplication(ProjectFramework targetFramework)
        {
            switch (targetFramework)
            {
                case ProjectFramework.Cordova:
                    return new AndroidCordovaIonApplication(this);
                case ProjectFramework.NativeScript:
                    return new AndroidNativeScriptIonApplication(this);
                default:
                    var exceptionMessage = string.Format(Resources.IonApplicationNotSupportedError, targetFramework, DisplayName);
                    throw new NotSupportedException(exceptionMessage);
            }
        }

        #endregion

        #endregion

        #region Applications

        #region Public methods

        /// <summary>
        /// Tests membership in the cached identifier list, so the result reflects the last refresh
        /// rather than a fresh device query; default string equality is used, so case matters.
        /// </summary>
        public override async Task<bool> IsApplicationInstalledAsync(string applicationIdentifier)
        {
            var applicationIdentifiers = await this.GetInstalledApplicationIdentifiersAsync().OnDefaultScheduler();
            var result = applicationIdentifiers.Contains(applicationIdentifier);
            return result;
        }

        /// <summary>
        /// The framework is not checked against the package itself: any installed identifier with
        /// Cordova or NativeScript yields a wrapper, and other frameworks throw
        /// NotSupportedException after the install check passes.
        /// </summary>
        public override async Task<IMobileApplication> GetApplicationAsync(string applicationIdentifier, ProjectFramework targetFramework)
        {
            bool isInstalled = await this.IsApplicationInstalledAsync(applicationIdentifier).OnDefaultScheduler();
            if (!isInstalled)
            {
                string errorMessage = string.Format(Resources.ApplicationNotFoundError, applicationIdentifier, DisplayName);
                throw new InvalidOperationException(errorMessage);
            }

            IMobileApplication application = this.CreateApplication(applicationIdentifier, targetFramework);

            return application;
        }

        private IMobileApplication CreateApplication(string applicationIdentifier, ProjectFramework targetFramework)
        {
            switch (targetFramework)
            {
                case ProjectFramework.Cordova:
                    return new AndroidCordovaApplication(applicationIdentifier, this);
                case ProjectFramework.NativeScript:
                    return new AndroidNativeScriptApplication(applicationIdentifier, this);
                default:
                    var exceptionMessage = string.Format(Resources.MobileFrameworkNotSupportedError, targetFramework, DisplayName);
                    throw new NotSupportedException(exceptionMessage);
            }
        }

        /// <summary>
        /// Returns the cached task as it is, so callers may await a refresh already in flight, and
        /// a faulted refresh surfaces its exception here until the next refresh replaces the task.
        /// </summary>
        public override Task<IEnumerable<string>> GetInstalledApplicationIdentifiersAsync()
        {
            return this.getInstalledApplicationsTask;
        }

        #endregion

        #region Private methods

        private void SubscribeForDeviceApplicationsChanged()
        {
            // Throttle waits for EventsThrottleInvervalSeconds of quiet before passing on the last
            // matching line, so a burst of install messages triggers one refresh. The token is
            // disposed in Dispose.
            this.applicationInstalledStateSubscriptionToken = Observable.FromEventPattern<LogCatEventArgs>(
                this.logCat, "ReceivedLog")
                .Where(e => IsApplicationsChangedLogMessage(e.EventArgs.Log.Raw))
                .Throttle(TimeSpan.FromSeconds(EventsThrottleInvervalSeconds))
                .Subscribe(e => this.OnDeviceApplicationsChanged());
        }

        private static bool IsApplicationsChangedLogMessage(string message)
        {
            // Case-insensitive substring match against each marker text; for example, a line
            // containing "new package installed" matches "New package installed".
            return applicationsChangedMessageTexts.Any(text => message.Contains(text, StringComparison.OrdinalIgnoreCase));
        }

        private void OnDeviceApplicationsChanged()
        {
            // The refresh comes before the event so that handlers calling
            // GetInstalledApplicationIdentifiersAsync get the new task rather than the stale list.
            this.RefreshApplications();
            this.RaiseApplicationsChanged();
        }

        private void RefreshApplications()
        {
            // The lock only serialises swaps of the cached task field; it does not wait for the
            // refresh itself, which runs on the thread pool.
            lock (this.getInstalledApplicationsLock)
            {
                this.getInstalledApplicationsTask = this.GetInstalledApplicationAsync();
            }
        }

        private Task<IEnumerable<string>> GetInstalledApplicationAsync()
        {
            // Task.Run keeps the blocking RefreshPackages call off the caller's thread. The Select
            // is deferred, so package keys are read when the result is enumerated, not when the
            // task completes.
            return Task.Run(() =>
            {
                var packageManager = this.device.PackageManager;
                packageManager.RefreshPackages();

                var applicationIdentifiers = packageManager.Packages.Select(c => c.Key);
                return applicationIdentifiers;
            });
        }

        #endregion

        #endregion
    }
}
