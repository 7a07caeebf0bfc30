/*
 * Represents one USB-attached iOS device. A lockdown session at creation reads the device's
 * identity. After that, each device service is reached by starting it through lockdown and
 * connecting to the returned port. Connections are serialized by two layers of one-slot
 * semaphores, one for lockdown sessions and one per service name, and each slot is held until the
 * matching connection reports it closed. The installed-application list is fetched through the
 * installation proxy and shared as a cached task until a deploy or change notification clears it,
 * while disposal cancels pending connects and tears down the semaphores, listeners and helpers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using CE.iPhone.PList;
using iMobileDeviceSharp;
using iMobileDeviceSharp.Afc;
using iMobileDeviceSharp.Discovery;
using iMobileDeviceSharp.Discovery.PairedDevices;
using iMobileDeviceSharp.InstallationProxy;
using iMobileDeviceSharp.Lockdown;
using iMobileDeviceSharp.NotificationProxy;
using iMobileDeviceSharp.Transport;
using Telerik.BlackDragon.Client.Mobile.iOS.Properties;
using Telerik.BlackDragon.Client.Mobile.WebInspector;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.Tasks;

namespace Telerik.BlackDragon.Client.Mobile.iOS
{
    using IDevice = iMobileDeviceSharp.Discovery.IDevice;
    /// <summary>
    /// Instances come only from CreateAsync, because the constructor is private and the identity
    /// fields are filled in there before OnInitialized runs.
    /// </summary>
    internal class iOSDevice : DeviceBase, IWebInspectorCapable, IServiceConnectionFactory
    {
        /// <summary>
        /// Key under which each installed-application plist from the installation proxy carries its
        /// bundle identifier; the lookups below match on it.
        /// </summary>
        internal const string BundleIdentifier = "CFBundleIdentifier";
        private const string CordovaIonIdentifier = "com.telerik.Welmelin";
        private const int MillisecondsTimeout = 15000;
        /// <summary>
        /// Maps a project framework to the bundle identifier of its companion app; frameworks
        /// missing here are treated as unsupported or not installed.
        /// </summary>
        private static readonly IDictionary<ProjectFramework, string> ionApplicationIdentifiers = new Dictionary<ProjectFramework, string>()
        {
            { ProjectFramework.Cordova, CordovaIonIdentifier },
            { ProjectFramework.NativeScript, "com.telerik.NativeScript" }
        };
        /// <summary>
        /// Devices at or above this iOS version report no USB live sync support, as checked by
        /// SupportsIonUsbLiveSync.
        /// </summary>
        private static readonly Version appSandboxAccessRestrictedVersion = new Version(8, 3);
        /// <summary>
        /// Guards reads and writes of getInstalledApplicationsTask so concurrent callers share one
        /// fetch.
        /// </summary>
        private readonly object getInstalledApplicationsLock = new object();
        private PairedDeviceListener pairedDeviceListener;
        /// <summary>
        /// Cached fetch of the installed-application list; null means the next request starts a new
        /// fetch.
        /// </summary>
        private Task<IEnumerable<PListDict>> getInstalledApplicationsTask;
        private IDisposable applicationInstalledStateSubscriptionToken;
        /// <summary>
        /// One-slot gate so only one lockdown session is open at a time; it is released when that
        /// session's connection closes or its start fails.
        /// </summary>
        private readonly SemaphoreSlim lockdownSemaphore;
        /// <summary>
        /// One-slot gate per service name used by guarded ConnectAsync calls; each is created on
        /// first use and held until the returned connection closes.
        /// </summary>
        private readonly ConcurrentDictionary<string, SemaphoreSlim> servicesSemaphores;
        private readonly IDevice iDevice;
        private readonly PairRecord pairRecord;
        private NotificationProxyClient notificationProxyClient;
        private iOSLogReceiver logReceiver;
        private iOSSyslog syslog;
        private iOSWebInspector webInspectorRemote;
        private string identifier;
        private string displayName;
        private string model;
        private Version version;
        /// <summary>
        /// Cancelled on dispose so queued connection attempts stop at their token checks before
        /// touching the device.
        /// </summary>
        private CancellationTokenSource tokenSource;

        /// <summary>
        /// The helpers receive this device so they can open their own service connections through
        /// it; the identity fields stay empty until CreateAsync fills them.
        /// </summary>
        private iOSDevice(IDevice iDevice, PairRecord pairRecord)
        {
            this.iDevice = iDevice;
            this.pairRecord = pairRecord;
            this.tokenSource = new CancellationTokenSource();
            this.lockdownSemaphore = new SemaphoreSlim(1);
            this.servicesSemaphores = new ConcurrentDictionary<string, SemaphoreSlim>();
            this.syslog = new iOSSyslog(this);
            this.logReceiver = new iOSLogReceiver(this);
            this.notificationProxyClient = new NotificationProxyClient(this);
        }

        /// <summary>
        /// Opens a lockdown session directly, outside lockdownSemaphore, reads four identity
        /// values, runs OnInitialized and then stops the session. The session object is disposed on
        /// return and on any failed read, and a failure propagates without returning the partly
        /// built device.
        /// </summary>
        internal static async Task<iOSDevice> CreateAsync(IDevice iDevice, PairRecord pairRecord)
        {
            using (var lockdown = await LockdownClient.CreateAndStartSessionAsync(iDevice, pairRecord).OnDefaultScheduler())
            {
                var device = new iOSDevice(iDevice, pairRecord);
                device.identifier = await lockdown.GetValueAsync<string>("UniqueDeviceID").OnDefaultScheduler();
                device.displayName = await lockdown.GetValueAsync<string>("DeviceName").OnDefaultScheduler();
                device.model = await lockdown.GetValueAsync<string>("ProductType").OnDefaultScheduler();
                // The raw ProductVersion string is reduced to a Version by MobileVersion.Extract;
                // HasWebInspector and SupportsIonUsbLiveSync compare against the result.
                device.version = MobileVersion.Extract(await lockdown.GetValueAsync<string>("ProductVersion").OnDefaultScheduler());
                // Runs while the session is still open, so the initial application fetch and the
                // listeners start before the lockdown session is stopped.
                device.OnInitialized();
                await lockdown.StopCurrentSessionAsync();
                return device;
            }
        }

        /// <summary>
        /// Two phases share one progress range: the upload fills 0 to 50 percent and the
        /// installation fills 50 to 100. The cached application list is cleared only after
        /// installation succeeds, so a failed deploy keeps the old list.
        /// </summary>
        public override Task DeployPackageAsync(FileInfo package, IProgress<Percentage> progress, CancellationToken cancellationToken)
        {
            // Relative AFC path; the package is placed there under its own file name before
            // installation.
            var stagingPath = "PublicStaging";
            var devicePath = stagingPath + "/" + package.Name;
            return Task.Run(async () =>
            {
                // Bytes copied become half of the total: for a 200-byte package, 100 bytes copied
                // gives (100 / 200) * 50 = 25 percent. The double cast keeps the division from
                // truncating to zero.
                Func<long, Percentage> installProgressTranslation = x => (Percentage)((x / (double)package.Length) * 50.0);
                // The installation proxy's integer progress is halved and shifted into the upper
                // half: a report of 40 becomes 50 + 20 = 70 percent.
                Action<int> uninstallProgressTranslation = x => progress.Report((Percentage)(50.0 + (x / 2.0)));
                using (var connection = await this.ConnectAsync("com.apple.afc").OnDefaultScheduler())
                using (var afc = new AfcClient(connection))
                {
                    // Creates the staging folder only when it is absent, so repeated deploys reuse
                    // it.
                    if (!(await afc.PathExistsAsync(stagingPath).OnDefaultScheduler()))
                    {
                        await afc.CreateDirectoryAsync(stagingPath).OnDefaultScheduler();
                    }
                    using (var remote = await afc.OpenFileAsync(devicePath, FileAccess.Write).OnDefaultScheduler())
                    using (var local = package.OpenRead())
                    {
                        // The cancellation token stops the copy; the remote file handle and the
                        // AFC connection are disposed before installation starts.
                        await local.CopyToAsync(remote, progress.Adapt(installProgressTranslation), cancellationToken).OnDefaultScheduler();
                    }
                }
                // Checked again between the phases so a cancel that arrives after the upload skips
                // installation.
                cancellationToken.ThrowIfCancellationRequested();
                using (var connection = await this.ConnectAsync("com.apple.mobile.installation_proxy").OnDefaultScheduler())
                using (var installationProxy = new InstallationProxyClient(connection))
                {
                    // Installs from the uploaded device path with an empty options dictionary.
                    await installationProxy.InstallApplicationAsync(devicePath, new PListDict(), uninstallProgressTranslation).OnDefaultScheduler();
                }
                // Forces the next application query to refetch, so the newly installed app shows
                // up.
                this.NullifyInstalledApplicationTask();
            }, cancellationToken);
        }

        /// <summary>
        /// Runs the uninstall on the thread pool through a fresh installation proxy connection; the
        /// cached application list is left as it is.
        /// </summary>
        public override Task UninstallApplicationAsync(string applicationIdentifier)
        {
            return Task.Run(async () =>
            {
                using (var connection = await this.ConnectAsync("com.apple.mobile.installation_proxy").OnDefaultScheduler())
                using (var installationProxy = new InstallationProxyClient(connection))
                {
                    await installationProxy.UninstallAsync(applicationIdentifier).OnDefaultScheduler();
                }
            });
        }

        /// <summary>
        /// Cancellation comes first so connection attempts that have not yet reached their token
        /// check stop there rather than wait on the semaphores disposed below.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.tokenSource.Cancel();
                this.tokenSource.Dispose();

                this.StopListeningForPairedDevices();

                DisposeApplicationInstalledStateObservableSubscription();

                // After this, Wait and Release on the lockdown gate throw ObjectDisposedException,
                // which ExecuteSafeObjectDisposedAction absorbs.
                this.lockdownSemaphore.Dispose();

                SemaphoreSlim semaphore;
                // Iterates a snapshot of the keys; once an entry is removed, a later Closed
                // handler for that service finds nothing and releases nothing.
                foreach (var key in this.servicesSemaphores.Keys.ToArray())
                {
                    this.servicesSemaphores.TryRemove(key, out semaphore);
                    semaphore.Dispose();
                }

                if (this.logReceiver != null)
                {
                    this.logReceiver.Dispose();
                    this.logReceiver = null;
                }
                if (this.webInspectorRemote != null)
                {
                    this.webInspectorRemote.Dispose();
                    this.webInspectorRemote = null;
                }
                if (this.syslog != null)
                {
                    this.syslog.Dispose();
                    this.syslog = null;
                }
            }
        }

        /// <summary>
        /// Starts the application-list fetch without awaiting it so the first query can reuse the
        /// running task. It then attaches the paired-device listener and, for iOS 6 and later, the
        /// web inspector.
        /// </summary>
        private void OnInitialized()
        {
            this.GetInstalledApplicationsAsync();

            this.StartListeningForPairedDevices();

            if (this.HasWebInspector)
            {
                this.webInspectorRemote = new iOSWebInspector(this, this.NotificationProxy);
            }
        }

        /// <summary>
        /// Errors from the start call are ignored; found and lost events are forwarded to the base
        /// class as PairedDevice values.
        /// </summary>
        private void StartListeningForPairedDevices()
        {
            this.pairedDeviceListener = new PairedDeviceListener(this);
            this.pairedDeviceListener.DeviceFound += this.OnPairedDeviceFound;
            this.pairedDeviceListener.DeviceLost += this.OnPairedDeviceLost;
            this.pairedDeviceListener.StartListeningAsync().IgnoreExceptions();
        }

        /// <summary>
        /// Does nothing when listening never started, since the listener field is then null.
        /// </summary>
        private void StopListeningForPairedDevices()
        {
            if (this.pairedDeviceListener != null)
            {
                this.pairedDeviceListener.DeviceFound -= this.OnPairedDeviceFound;
                this.pairedDeviceListener.DeviceLost -= this.OnPairedDeviceLost;
                this.pairedDeviceListener.StopListening();
            }
        }

        public override string Identifier
        {
            get
            {
                return this.identifier;
            }
        }

        public override DevicePlatform Platform
        {
            get 
            {
                return global::Telerik.BlackDragon.Common.Data.MobileService.DevicePlatform.iOS;
            }
        }

        public override string DisplayName
        {
            get 
            {
                return this.displayName;
            }
        }

        public override string Vendor
        {
            get 
            {
                return "Apple";
            }
        }

        public override string Model
        {
            get 
            {
                return this.model;
            }
        }

        public override Version Version
        {
            get 
            {
                return this.version;
            }
        }

        /// <summary>
        /// Both paired-device handlers build a PairedDevice from the reported identifier and the
        /// display name of the reported type.
        /// </summary>
        private void OnPairedDeviceFound(object sender, PairedDeviceEventArgs eventArgs)
        {
            var pairedDevice = new PairedDevice(eventArgs.Identifier, eventArgs.Type.GetDisplayName());
            this.RaisePairedDeviceFound(pairedDevice);
        }

        private void OnPairedDeviceLost(object sender, PairedDeviceEventArgs eventArgs)
        {
            var pairedDevice = new PairedDevice(eventArgs.Identifier, eventArgs.Type.GetDisplayName());
            this.RaisePairedDeviceLost(pairedDevice);
        }

        /// <summary>
        /// Projects each cached plist to its bundle identifier; the projection is lazy, so it runs
        /// when the caller enumerates.
        /// </summary>
        public override async Task<IEnumerable<string>> GetInstalledApplicationIdentifiersAsync()
        {
            var plists = await this.GetInstalledApplicationsAsync().OnDefaultScheduler();
            var result = plists.Select(plist => plist.GetValue<string>(BundleIdentifier));
            return result;
        }

        /// <summary>
        /// Frameworks without an entry in ionApplicationIdentifiers answer false without contacting
        /// the device.
        /// </summary>
        public override Task<bool> IsIonApplicationInstalledAsync(ProjectFramework targetFramework)
        {
            string ionIdentifier;
            if (ionApplicationIdentifiers.TryGetValue(targetFramework, out ionIdentifier))
            {
                return this.IsApplicationInstalledAsync(ionIdentifier);
            }
            return TaskHelpers.FromResult(false);
        }

        /// <summary>
        /// Throws NotSupportedException for a framework without a companion identifier, and
        /// InvalidOperationException when the companion app is not installed.
        /// </summary>
        public override async Task<IIonApplication> GetIonApplicationAsync(ProjectFramework targetFramework)
        {
            string ionIdentifier;
            if (ionApplicationIdentifiers.TryGetValue(targetFramework, out ionIdentifier))
            {
                var plist = await this.GetInstalledApplicationAsync(ionIdentifier).OnDefaultScheduler();
                if (plist != null)
                {
                    var ionIOSApplication = new iOSIonApplication(plist, this, targetFramework);
                    return ionIOSApplication;
                }
                else
                {
                    var applicationNotFoundMessage = String.Format(Resources.IonApplicationNotFoundError, targetFramework, this.DisplayName);
                    throw new InvalidOperationException(applicationNotFoundMessage);
                }
            }
            else
            {
                var unsupportedApplicationType = string.Format(Resources.IonApplicationNotSupportedError, targetFramework, this.DisplayName);
                throw new NotSupportedException(unsupportedApplicationType);
            }
        }

        /// <summary>
        /// Answers from the cached list, so an app installed outside DeployPackageAsync appears
        /// only after the cache has been cleared.
        /// </summary>
        public override async Task<bool> IsApplicationInstalledAsync(string applicationIdentifier)
        {
            var plists = await this.GetInstalledApplicationsAsync().OnDefaultScheduler();
            return plists.Any(plist => plist.ContainsKey(BundleIdentifier, applicationIdentifier));
        }

        /// <summary>
        /// Wraps the matching plist in an iOSApplication; a missing app raises
        /// InvalidOperationException with a formatted message.
        /// </summary>
        public override async Task<IMobileApplication> GetApplicationAsync(string applicationIdentifier, ProjectFramework targetFramework)
        {
            var plist = await this.GetInstalledApplicationAsync(applicationIdentifier).OnDefaultScheduler();
            if (plist != null)
            {
                var iOSApplication = new iOSApplication(plist, this, targetFramework);
                return iOSApplication;
            }
            else
            {
                var applicationNotFoundMessage = string.Format(Resources.ApplicationNotFoundError, applicationIdentifier, this.DisplayName);
                throw new InvalidOperationException(applicationNotFoundMessage);
            }
        }

        /// <summary>
        /// Returns null when no plist matches; SingleOrDefault throws InvalidOperationException if
        /// more than one plist carries the identifier.
        /// </summary>
        private async Task<PListDict> GetInstalledApplicationAsync(string applicationIdentifier)
        {
            var plists = await this.GetInstalledApplicationsAsync().OnDefaultScheduler();
            var plist = plists.SingleOrDefault(p => p.ContainsKey(BundleIdentifier, applicationIdentifier));
            return plist;
        }

        /// <summary>
        /// Returns the shared fetch task, starting a new one when none exists or the last one
        /// faulted; a completed or still-running task is reused. The fetch is wrapped by
        /// TaskHelpers.Retry with 3 as its count.
        /// </summary>
        internal Task<IEnumerable<PListDict>> GetInstalledApplicationsAsync()
        {
            lock (this.getInstalledApplicationsLock)
            {
                if (this.getInstalledApplicationsTask == null || this.getInstalledApplicationsTask.IsFaulted)
                {
                    this.getInstalledApplicationsTask = Telerik.BlackDragon.Common.Tasks.TaskHelpers.Retry(() => this.GetInstalledApplicationsAsyncCore(), 3);
                }
            }
            return this.getInstalledApplicationsTask;
        }

        /// <summary>
        /// Opens a fresh installation-proxy connection, asks it for all applications and disposes
        /// the connection before returning.
        /// </summary>
        private async Task<IEnumerable<PListDict>> GetInstalledApplicationsAsyncCore()
        {
            using (var connection = await this.ConnectAsync("com.apple.mobile.installation_proxy").OnDefaultScheduler())
            using (var installationProxy = new InstallationProxyClient(connection))
            {
                var result = await installationProxy.LookupApplicationsAsync().OnDefaultScheduler();
                return result;
            }
        }

        /// <summary>
        /// Order matters here. Clearing the cache first makes the following call start a new fetch
        /// rather than return the stale task, and listeners raised afterwards query against that
        /// new fetch.
        /// </summary>
        private void OnDeviceApplicationsChanged(string notification)
        {
            this.NullifyInstalledApplicationTask();
            this.GetInstalledApplicationsAsync();

            this.RaiseApplicationsChanged();
        }

        private void NullifyInstalledApplicationTask()
        {
            lock (this.getInstalledApplicationsLock)
            {
                this.getInstalledApplicationsTask = null;
            }
        }

        /// <summary>
        /// Drops the failed subscription and starts an application fetch if the cache is empty or
        /// faulted.
        /// </summary>
        private void OnApplicationInstalledStateObservableError(Exception ex)
        {
            this.DisposeApplicationInstalledStateObservableSubscription();
            this.GetInstalledApplicationsAsync();
        }

        private void DisposeApplicationInstalledStateObservableSubscription()
        {
            if (this.applicationInstalledStateSubscriptionToken != null)
            {
                this.applicationInstalledStateSubscriptionToken.Dispose();
                this.applicationInstalledStateSubscriptionToken = null;
            }
        }

        /// <summary>
        /// Exposes the stream from the iOSSyslog helper created in the constructor.
        /// </summary>
        public IObservable<string> Syslog
        {
            get
            {
                return this.syslog.Syslog;
            }
        }

        // For testing purposes
        internal IDevice Device
        {
            get
            {
                return this.iDevice;
            }
        }

        // For testing purposes
        internal NotificationProxyClient NotificationProxy
        {
            get
            {
                return this.notificationProxyClient;
            }
        }

        /// <summary>
        /// Based only on the major version: 6.0 and later yield true, while 5.1 yields false.
        /// </summary>
        public override bool HasWebInspector
        {
            get
            {
                return this.Version.Major >= 6;
            }
        }

        public override Telerik.BlackDragon.Client.Mobile.WebInspector.IWebInspector WebInspector
        {
            get
            {
                return this.webInspectorRemote;
            }
        }

        public override ILogReceiver LogReceiver
        {
            get
            {
                return this.logReceiver;
            }
        }

        /// <summary>
        /// Starts a device service and returns its stream connection. Unguarded calls connect at
        /// once. Guarded calls first take the one-slot semaphore for serviceName and keep it until
        /// the connection raises Closed, so a second guarded caller for the same service waits
        /// until the first connection is closed.
        /// </summary>
        public Task<IStreamConnection> ConnectAsync(string serviceName, bool guarded)
        {
            // Create the connection function
            var token = this.tokenSource.Token;
            Func<Task<IStreamConnection>> connectionFunc = () => this.ConnectAsyncCore(serviceName, token);

            if (!guarded)
            {
                return connectionFunc();
            }

            // All guarded callers for one service name share the single semaphore stored here.
            var semaphore = this.servicesSemaphores.GetOrAdd(serviceName, _ =>
            {
                return new SemaphoreSlim(1);
            });

            // Usually this is the locking point due to the single threaded nature of iMobileDevice
            return Task.Run(async () =>
            {
                // Checked before waiting so a device disposed while this task was queued does not
                // take the slot.
                token.ThrowIfCancellationRequested();
                // Blocks a thread-pool thread, with no timeout, until the previous guarded
                // connection for this service closes.
                semaphore.Wait();

                IStreamConnection connection;
                try
                {
                    connection = await connectionFunc().OnDefaultScheduler();
                }
                catch
                {
                    // A failed connect never raises a Closed event, so the slot is returned here.
                    semaphore.Release();
                    throw;
                }
                // Release the semaphore after the connection is closed.
                EventHelper.HandleOnce(
                    (o, e) =>
                    {
                        SemaphoreSlim s;
                        // Looks the semaphore up again by name so nothing is released once Dispose
                        // has removed it.
                        if (this.servicesSemaphores.TryGetValue(serviceName, out s))
                        {
                            s.Release();
                        }
                    },
                    handler => connection.Closed += handler,
                    handler => connection.Closed -= handler);
                return connection;
            });
        }

        // For testing purposes
        internal Task<IStreamConnection> ConnectAsyncCore(ushort port)
        {
            return this.Device.ConnectAsync(port);
        }

        /// <summary>
        /// Takes a lockdown session, has it start the named service to learn its port, connects to
        /// that port and stops the session. The service connection outlives the lockdown client,
        /// which is disposed at the end.
        /// </summary>
        private async Task<IStreamConnection> ConnectAsyncCore(string serviceName, CancellationToken token)
        {
            // Cancellation is checked only here, before the lockdown slot is requested.
            token.ThrowIfCancellationRequested();
            using (var lockdown = await this.GetLockdownClientAsync().OnDefaultScheduler())
            {
                // Start the service
                var port = await lockdown.StartServiceAsync(serviceName).OnDefaultScheduler();

                var connection = await this.ConnectAsyncCore(port).OnDefaultScheduler();
                await lockdown.StopCurrentSessionAsync();
                return connection;
            }
        }

        /// <summary>
        /// Waits up to 5000 ms for the lockdown slot, throwing TimeoutException out of this task if
        /// it stays taken, then starts a session. The slot is given back by the ConnectionClosed
        /// handler attached here, or at once if the session fails to start.
        /// </summary>
        private Task<LockdownClient> GetLockdownClientAsync()
        {
            return Task.Run(async () =>
            {
                // Blocks - only one connection should be opened at a time
                this.WaitOnSemaphore(5000);
                LockdownClient lockdown;
                try
                {
                    lockdown = await LockdownClient.CreateAndStartSessionAsync(this.Device, this.pairRecord);
                }
                catch
                {
                    // A session that never started gives its slot back, or every later wait
                    // would time out.
                    this.OnConnectionClosed(this, EventArgs.Empty);
                    throw;
                }
                // Hooks for closing the semaphore when the session is stopped from remote end
                EventHelper.HandleOnce(
                    this.OnConnectionClosed,
                    handler => lockdown.ConnectionClosed += handler,
                    handler => lockdown.ConnectionClosed -= handler);
                return lockdown;
            });
        }

        /// <summary>
        /// Handles a closed lockdown session and a session that failed to start; after Dispose the
        /// release is silently skipped.
        /// </summary>
        private void OnConnectionClosed(object sender, EventArgs e)
        {
            this.ExecuteSafeObjectDisposedAction(() =>
            {
                this.lockdownSemaphore.Release();
            });
        }

        /// <summary>
        /// Throws TimeoutException when the slot is not free within the timeout. Once the semaphore
        /// is disposed, the wait is skipped and the method returns as if it held the slot.
        /// </summary>
        private void WaitOnSemaphore(int millisecondsTimeout)
        {
            this.ExecuteSafeObjectDisposedAction(() =>
            {
                if (!this.lockdownSemaphore.Wait(millisecondsTimeout))
                {
                    throw new TimeoutException();
                }
            });
        }

        /// <summary>
        /// Runs the action and swallows only ObjectDisposedException, so semaphore calls made after
        /// Dispose fall through quietly; other exceptions, including TimeoutException, still
        /// propagate.
        /// </summary>
        private void ExecuteSafeObjectDisposedAction(Action action)
        {
            try
            {
                action();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// True when the ProductType string read from lockdown contains iPad.
        /// </summary>
        public override bool IsTablet
        {
            get 
            {
                return this.Model.Contains("iPad");
            }
        }

        /// <summary>
        /// Compares the full version: 8.2 gives true, while 8.3 and later give false.
        /// </summary>
        public override bool SupportsIonUsbLiveSync
        {
            get 
            {
                return this.Version < appSandboxAccessRestrictedVersion;
            }
        }
    }
}
