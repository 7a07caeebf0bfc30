/*
 * Wraps one connected Android device behind the DeviceBase contract. The constructor reads device
 * properties into the vendor, model, version and tablet fields and seeds the
 * installed-applications cache. It then creates a LogCat reader, subscribes to it for package
 * changes before starting it, and builds the log receiver and web inspector on top. Install and
 * uninstall go through the underlying device and then refresh the cache and raise the change event
 * at once, rather than waiting for the log subscription. Dispose tears down the subscription,
 * receiver, inspector and LogCat in that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile.Android.WebInspector;
using Telerik.BlackDragon.Client.Mobile.MadBee;
using Telerik.BlackDragon.Client.Mobile.Android.Properties;
using Telerik.BlackDragon.Client.Mobile.WebInspector;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Client.Extensions;

namespace Telerik.BlackDragon.Client.Mobile.Android
{
    using IDevice = Telerik.BlackDragon.Client.Mobile.MadBee.IDevice;
    public partial class AndroidDevice : DeviceBase
    {
        #region Constants

        /// <summary>
        /// A device reporting this vendor counts as an emulator even when the underlying device
        /// does not flag itself as one.
        /// </summary>
        private const string VsEmulatorVendorName = "VS Emulator";

        /// <summary>
        /// Quiet period for the throttled log subscription; raising it lengthens the delay between
        /// a burst of package messages and the refresh.
        /// </summary>
        private const int EventsThrottleInvervalSeconds = 1;
        #endregion

        #region Static readonly fields

        /// <summary>
        /// Substrings that mark a LogCat line as a package install, removal or bootstrap; they are
        /// matched case-insensitively.
        /// </summary>
        private static readonly IEnumerable<string> applicationsChangedMessageTexts = new[] 
        { 
            @"Removing non-system package", 
            @"New package installed", 
            @"android.intent.action.PACKAGE_ADDED", 
            @"android.intent.action.PACKAGE_REMOVED", 
            @"com.telerik.LiveSync bootstrapped package", 
        };

        /// <summary>
        /// Package identifiers checked by IsIonApplicationInstalledAsync; a framework absent from
        /// this map always reports not installed.
        /// </summary>
        private static readonly IDictionary<ProjectFramework, string> ionApplicationIdentifiers = new Dictionary<ProjectFramework, string>
        {
            { ProjectFramework.Cordova, @"com.telerik.AppBuilder" },
            { ProjectFramework.NativeScript, @"com.telerik.NativeScript" },
        };

        #endregion

        #region Fields

        /// <summary>
        /// Guards replacement of getInstalledApplicationsTask, which is swapped from the
        /// constructor, from the log subscription and from install and uninstall.
        /// </summary>
        private readonly object getInstalledApplicationsLock = new object();

        /// <summary>
        /// Set by the constructor's RefreshApplications call before any reader can reach it.
        /// </summary>
        private Task<IEnumerable<string>> getInstalledApplicationsTask;
        private IDisposable applicationInstalledStateSubscriptionToken;

        #endregion

        #region Private fields

        private readonly string identifier;
        private readonly IDevice device;
        private IWebInspector webInspector;
        private ILogReceiver logReceiver;
        private LogCat logCat;
        private string vendor;
        private string model;
        private Version version;
        private bool isTablet;

        #endregion

        #region Override properties

        public override string Identifier
        {
            get { return this.identifier; }
        }

        public override DevicePlatform Platform
        {
            get { return DevicePlatform.Android; }
        }

        public override string DisplayName
        {
            // DisplayName and Model share one field, so both are null when the property map is
            // empty or lacks the model key.
            get { return this.model; }
        }

        public override string Vendor
        {
            get { return this.vendor; }
        }

        public override string Model
        {
            get { return this.model; }
        }

        public override Version Version
        {
            get { return this.version; }
        }

        public override ILogReceiver LogReceiver
        {
            get { return this.logReceiver; }
        }

        public override bool HasWebInspector
        {
            get { return true; }
        }

        public override IWebInspector WebInspector
        {
            get { return this.webInspector; }
        }

        public override bool IsTablet
        {
            get { return this.isTablet; }
        }

        public override bool IsEmulator
        {
            get { return this.device.IsEmulator || this.Vendor == AndroidDevice.VsEmulatorVendorName; }
        }

        #endregion

        #region Internal properties

        internal IDevice Device
        {
            get { return this.device; }
        }

        public ILogger Logger { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// The device field must be set before GetProperties and RefreshApplications, because both
        /// read it. The package-change subscription is attached before StartReceiving, so it is in
        /// place before LogCat begins delivering lines.
        /// </summary>
        internal AndroidDevice(IDevice device, ILogger logger)
        {
            this.identifier = device.SerialNumber;

            this.Logger = logger;

            this.device = device;
            this.GetProperties();
            this.RefreshApplications();

            this.logCat = new LogCat(this.Device);
            this.SubscribeForDeviceApplicationsChanged();
            this.logCat.StartReceiving();

            this.logReceiver = new LogCatReceiver(this, this.logCat);

            // HasWebInspector is constant true in this class, so an inspector is always created.
            if (this.HasWebInspector)
            {
                this.webInspector = new AndroidWebInspector(this);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// An empty property map leaves vendor, model and version null and isTablet false. Major
        /// version 3 counts as a tablet outright. Otherwise the comma-separated
        /// ro.build.characteristics value must contain "tablet" as an exact element:
        /// "nosdcard,tablet" matches, while "Tablet" or "tablet " do not.
        /// </summary>
        private void GetProperties()
        {
            Dictionary<string, string> properties = this.device.Properties;
            if (properties.Count > 0)
            {
                // TryGetValue writes null into the field when the key is missing.
                properties.TryGetValue("ro.product.manufacturer", out this.vendor);
                properties.TryGetValue("ro.product.model", out this.model);

                string androidVersion;
                bool isTablet = false;
                if (properties.TryGetValue("ro.build.version.release", out androidVersion))
                {
                    string version = AndroidVersionHelper.CodeNameToVersion(androidVersion);
                    this.version = MobileVersion.Extract(version);
                    if (this.version.Major == 3)
                    {
                        isTablet = true;
                    }
                }

                string characteristics;
                if (!isTablet && properties.TryGetValue("ro.build.characteristics", out characteristics))
                {
                    string[] characteristicsValues = characteristics.Split(',');
                    isTablet = characteristicsValues.Contains("tablet");
                }

                this.isTablet = isTablet;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// On emulators the install waits for boot to complete first. InstallPackage runs
        /// synchronously, progress jumps straight to Percentage.MaxValue with no intermediate
        /// reports, and the cancellation token is not consulted.
        /// </summary>
        public override async Task DeployPackageAsync(FileInfo package, IProgress<Percentage> progress, CancellationToken cancellationToken)
        {
            if (this.Device.IsEmulator)
            {
                await this.device.WaitForEmulatorBootToComplete().OnDefaultScheduler();
            }

            this.Device.InstallPackage(package.FullName, true);
            // Refreshing here makes the new package visible at once rather than after the
            // throttled LogCat notification; a later log-driven refresh repeats the same work.
            this.OnDeviceApplicationsChanged();
            progress.Report(Percentage.MaxValue);
        }

        public override Task UninstallApplicationAsync(string applicationIdentifier)
        {
            // Runs the uninstall and the cache refresh on the default task factory, so the
            // caller's thread is not blocked by the device call.
            return TaskFactories.DefaultFactory.StartNew(() =>
                {
                    this.Device.UninstallPackage(applicationIdentifier);
                    this.OnDeviceApplicationsChanged();
                });
        }

        /// <summary>
        /// The subscription is disposed first, so no refresh fires while LogCat is torn down. The
        /// receiver, inspector and LogCat fields are nulled, so a second call skips them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.applicationInstalledStateSubscriptionToken.Dispose();

                if (this.logReceiver != null)
                {
                    this.logReceiver.Dispose();
                    this.logReceiver = null;
                }

                if (this.webInspector != null)
                {
                    this.webInspector.Dispose();
                    this.webInspector = null;
                }

                if (this.logCat != null)
                {
                    this.logCat.Dispose();
                    this.logCat = null;
                }
            }
        }

        #endregion
    }
}
