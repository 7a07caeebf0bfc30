/*
 * Keeps remote storages on connected mobile devices registered with the storage service as
 * live-sync contexts, devices, installed applications, live-sync settings and the active
 * configuration change. Handlers wired in OnImportsSatisfied hand registration work to a shared
 * WorkQueue, while handlers that remove storages call the unregister methods directly.
 * Registration fans out over devices, contexts and application identifiers and joins the results
 * with Task.WhenAll. Each leaf checks the live-sync setting and the installation before it asks
 * the application for a storage. Project storages are made per application identifier, while ion
 * storages serve only the first registered context and first point the ion app at a live-sync URL.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Collections;
using Telerik.BlackDragon.Client.IO;
using Telerik.BlackDragon.Client.Mobile.Services;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.IO;
using Telerik.Ice.Client.Configuration;

namespace Telerik.BlackDragon.Client.Mobile.Controllers
{
    /// <summary>
    /// Holds no registration state of its own: what is registered is always read back from
    /// StorageService, so the unregister paths act on whatever the service currently reports.
    /// </summary>
    internal class MobileDevicesStorageController : IController, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Registration handlers enqueue lambdas here instead of awaiting them; each lambda
        /// captures the event value, so the work later runs with that context or device.
        /// </summary>
        private readonly WorkQueue workQueue = new WorkQueue();

        /// <summary>
        /// The imports are filled by MEF composition and are read only from OnImportsSatisfied
        /// onward, so none of them may be used from a constructor.
        /// </summary>
        [Import]
        public ILiveSyncRegistry LiveSyncRegistry { get; set; }

        [Import]
        public ILiveSyncService LiveSyncService { get; set; }

        [Import]
        public ILiveSyncSettingsService SettingsService { get; set; }

        [Import]
        public IConfigurationService ConfigurationService { get; set; }

        [Import]
        public IDeviceService DeviceService { get; set; }

        [Import]
        public IMobileDevicesStorageService StorageService { get; set; }

        [Import]
        public IProjectConfigurationService ProjectConfigurationService { get; set; }

        /// <summary>
        /// MEF calls this after every import is set, which is why event subscription happens here
        /// and not earlier.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.LiveSyncRegistry.Registered += OnLiveSyncContextRegistered;
            this.LiveSyncRegistry.Unregistered += OnLiveSyncContextUnregistered;
            this.DeviceService.DeviceFound += OnDeviceFound;
            this.DeviceService.DeviceLost += OnDeviceLost;
            this.SettingsService.ProjectLiveSyncEnabled += OnProjectLiveSyncEnabled;
            this.SettingsService.ProjectLiveSyncDisabled += OnProjectLiveSyncDisabled;
            this.SettingsService.IonLiveSyncEnabled += OnIonLiveSyncEnabled;
            this.SettingsService.IonLiveSyncDisabled += OnIonLiveSyncDisabled;
            this.ProjectConfigurationService.ActiveConfigurationChanged += OnActiveConfigurationChanged;
        }

        private void OnActiveConfigurationChanged(object sender, EventArgs e)
        {
            // Only ion storages are rebuilt, and only when custom configurations exist; project
            // storages keep the configuration their app reported.
            if (this.ProjectConfigurationService.HasCustomConfigurations)
            {
                this.RefreshIonStorages();
            }
        }

        private void RefreshIonStorages()
        {
            // Unregistering synchronously before enqueueing means the storages removed are the old
            // ones, and the queued work then registers replacements whose settings use the new
            // active configuration.
            this.UnregisterIonStoragesOnAllDevices();
            this.RegisterIonStoragesForAllLiveSyncContexts();
        }

        private void OnLiveSyncContextRegistered(object sender, EventArgs<ILiveSyncContext> eventArgs)
        {
            // A new context asks for synchronization so its files are pushed to every device that
            // qualifies.
            this.workQueue.Enqueue(() => this.RegisterStoragesAsync(eventArgs.Value, shouldSynchronize: true));
        }

        private void OnLiveSyncContextUnregistered(object sender, EventArgs<ILiveSyncContext> eventArgs)
        {
            // Removal is keyed on the context's root reference, so every application synchronizing
            // that project folder loses its storage.
            this.UnregisterStorages(eventArgs.Value);
        }

        private void OnDeviceFound(object sender, EventArgs<IMobileDevice> eventArgs)
        {
            IMobileDevice mobileDevice = eventArgs.Value;
            // Watching application changes lets installs and uninstalls on this device add or drop
            // storages through UpdateStoragesAsync.
            mobileDevice.ApplicationsChanged += OnApplicationsChanged;
            this.workQueue.Enqueue(() => this.RegisterStoragesAsync(mobileDevice, shouldSynchronize: true));
        }

        private void OnDeviceLost(object sender, EventArgs<IMobileDevice> eventArgs)
        {
            IMobileDevice mobileDevice = eventArgs.Value;
            // Detached here so a lost device no longer triggers updates, then every storage
            // registered for it is dropped.
            mobileDevice.ApplicationsChanged -= OnApplicationsChanged;
            this.UnregisterStorages(mobileDevice);
        }

        private void OnApplicationsChanged(object sender, EventArgs eventArgs)
        {
            IMobileDevice mobileDevice = (IMobileDevice)sender;
            // Updates triggered by application changes register new storages with
            // shouldSynchronize set to false.
            this.workQueue.Enqueue(() => this.UpdateStoragesAsync(mobileDevice, false));
        }

        private void OnProjectLiveSyncEnabled(object sender, EventArgs<IMobileDevice> eventArgs)
        {
            this.workQueue.Enqueue(() => this.RegisterProjectStoragesAsync(eventArgs.Value, shouldSynchronize: true));
        }

        private void OnProjectLiveSyncDisabled(object sender, EventArgs<IMobileDevice> eventArgs)
        {
            this.UnregisterProjectStorages(eventArgs.Value);
        }

        private void OnIonLiveSyncEnabled(object sender, EventArgs<IMobileDevice> eventArgs)
        {
            this.workQueue.Enqueue(() => this.RegisterIonStorageAsync(eventArgs.Value, shouldSynchronize: true));
        }

        private void OnIonLiveSyncDisabled(object sender, EventArgs<IMobileDevice> eventArgs)
        {
            this.UnregisterIonStorages(eventArgs.Value);
        }

        private async Task UpdateStoragesAsync(IMobileDevice mobileDevice, bool shouldSynchronize)
        {
            // Diffs installed applications against registered ones. Example: installed {a, b},
            // registered {b, c} gives added {a} and removed {c}; c's storage is unregistered and
            // contexts whose identifier for the device platform is a get project storages.
            IEnumerable<string> installedApplicationIdentifiers = await mobileDevice.GetInstalledApplicationIdentifiersAsync().OnDefaultScheduler();
            IEnumerable<IMobileApplication> registeredApplications = this.StorageService.GetRegisteredApplications(mobileDevice);
            IEnumerable<string> oldApplicationIdentifiers = registeredApplications.Select(mobileApplication => mobileApplication.Identifier);

            string[] addedIdentifiers = installedApplicationIdentifiers.Except(oldApplicationIdentifiers).ToArray();
            string[] removedIdentifiers = oldApplicationIdentifiers.Except(installedApplicationIdentifiers).ToArray();

            var liveSyncContextsForAppIdentifier = registeredApplications
                .Where(mobileApplication => removedIdentifiers.Contains(mobileApplication.Identifier));

            this.UnregisterStorages(liveSyncContextsForAppIdentifier);

            // Contexts are matched on their single identifier for the platform, but
            // RegisterProjectStorageAsync then tries every identifier the context lists, each
            // checked for installation.
            var tasks = LiveSyncRegistry.Items
                .Where(liveSyncContext => addedIdentifiers.Contains(liveSyncContext.GetApplicationIdentifier(mobileDevice.Platform)))
                .Select(liveSyncContext => this.RegisterProjectStorageAsync(mobileDevice, liveSyncContext, shouldSynchronize));
            await Task.WhenAll(tasks).OnDefaultScheduler();
        }

        private async Task RegisterStoragesAsync(ILiveSyncContext liveSyncContext, bool shouldSynchronize)
        {
            await this.RegisterProjectStoragesAsync(liveSyncContext, shouldSynchronize).OnDefaultScheduler();

            // The count is read after the new context's project storages are registered; a count
            // of one means it is the only context, so it becomes the ion app's project, while
            // later contexts leave the ion storage alone.
            if (this.LiveSyncRegistry.Items.Count() == 1)
            {
                await this.RegisterIonStoragesAsync(liveSyncContext, shouldSynchronize).OnDefaultScheduler();
            }
        }

        private async Task RegisterStoragesAsync(IMobileDevice mobileDevice, bool shouldSynchronize)
        {
            // Project storages are finished before the ion storage is attempted; the two steps are
            // awaited one after the other.
            await this.RegisterProjectStoragesAsync(mobileDevice, shouldSynchronize).OnDefaultScheduler();
            await this.RegisterIonStorageAsync(mobileDevice, shouldSynchronize).OnDefaultScheduler();
        }

        private Task RegisterProjectStoragesAsync(ILiveSyncContext liveSyncContext, bool shouldSynchronize)
        {
            // One task per device; with no devices Task.WhenAll gets an empty set and completes at
            // once.
            IEnumerable<Task> tasks = this.DeviceService.Devices.Select(mobileDevice => this.RegisterProjectStorageAsync(mobileDevice, liveSyncContext, shouldSynchronize));
            return Task.WhenAll(tasks);
        }

        private Task RegisterProjectStoragesAsync(IMobileDevice mobileDevice, bool shouldSynchronize)
        {
            IEnumerable<Task> tasks = this.LiveSyncRegistry.Items.Select(liveSyncContext => this.RegisterProjectStorageAsync(mobileDevice, liveSyncContext, shouldSynchronize));
            return Task.WhenAll(tasks);
        }

        private Task RegisterProjectStorageAsync(IMobileDevice mobileDevice, ILiveSyncContext liveSyncContext, bool shouldSynchronize)
        {
            // A context may give several identifiers for one platform, and each becomes its own
            // registration attempt.
            IEnumerable<string> applicationIdentifiers = liveSyncContext.GetApplicationIdentifiers(mobileDevice.Platform);

            IEnumerable<Task> tasks = applicationIdentifiers.Select(applicationIdentifier => this.RegisterProjectStorageForAppIdentifierAsync(mobileDevice, liveSyncContext, applicationIdentifier, shouldSynchronize));
            return Task.WhenAll(tasks);
        }

        private async Task RegisterProjectStorageForAppIdentifierAsync(IMobileDevice mobileDevice, ILiveSyncContext liveSyncContext, string applicationIdentifier, bool shouldSynchronize)
        {
            // Skips the application when project live sync is off for the device or the identifier
            // is not installed, before any application object is fetched.
            bool shouldRegister = await this.ShouldRegisterProjectStorageAsync(mobileDevice, applicationIdentifier).OnDefaultScheduler();
            if (!shouldRegister)
            {
                return;
            }

            IProjectMetadata metadata = liveSyncContext.ProjectMetadata;
            ProjectFramework framework = metadata.GetFramework();
            IMobileApplication mobileApplication = await mobileDevice.GetApplicationAsync(applicationIdentifier, framework).OnDefaultScheduler();

            ILiveSyncSettings sharedSettings = await this.GetLiveSyncSettingsAsync(mobileApplication, liveSyncContext).OnDefaultScheduler();
            // Settings that do not support live sync end the attempt without registering anything.
            if (!sharedSettings.IsLiveSyncSupported())
            {
                return;
            }

            // The storage is built from the context and the adjusted settings, then handed to the
            // storage service together with the synchronize flag.
            IRemoteStorage remoteStorage = await mobileApplication.GetStorageAsync(liveSyncContext, sharedSettings).OnDefaultScheduler();
            this.StorageService.RegisterStorage(mobileApplication, remoteStorage, shouldSynchronize);
        }

        private async Task<bool> ShouldRegisterProjectStorageAsync(IMobileDevice mobileDevice, string applicationIdentifier)
        {
            bool isProjectLiveSyncEnabled = await this.SettingsService.IsProjectLiveSyncEnabledAsync(mobileDevice).OnDefaultScheduler();
            // The && short-circuits, so the installation query only runs when project live sync is
            // enabled.
            return isProjectLiveSyncEnabled && await mobileDevice.IsApplicationInstalledAsync(applicationIdentifier).OnDefaultScheduler();
        }

        private Task RegisterIonStoragesAsync(ILiveSyncContext liveSyncContext, bool shouldSynchronize)
        {
            IEnumerable<Task> tasks = this.DeviceService.Devices.Select(mobileDevice => this.RegisterIonStorageAsync(mobileDevice, liveSyncContext, shouldSynchronize));
            return Task.WhenAll(tasks);
        }

        private async Task RegisterIonStorageAsync(IMobileDevice mobileDevice, bool shouldSynchronize)
        {
            // The ion app is bound to the first registered context; with no contexts nothing is
            // registered.
            var liveSyncContext = this.LiveSyncRegistry.Items.FirstOrDefault();
            if (liveSyncContext != null)
            {
                await this.RegisterIonStorageAsync(mobileDevice, liveSyncContext, shouldSynchronize).OnDefaultScheduler();
            }
        }

        private async Task RegisterIonStorageAsync(IMobileDevice mobileDevice, ILiveSyncContext liveSyncContext, bool shouldSynchronize)
        {
            IProjectMetadata metadata = liveSyncContext.ProjectMetadata;
            ProjectFramework targetFramework = metadata.GetFramework();
            // Checks USB support, the ion setting and that the ion app for this framework is
            // installed.
            bool shouldRegister = await this.ShouldRegisterIonStorageAsync(mobileDevice, targetFramework).OnDefaultScheduler();
            if (!shouldRegister)
            {
                return;
            }

            IIonApplication mobileApplication = await mobileDevice.GetIonApplicationAsync(targetFramework).OnDefaultScheduler();

            ILiveSyncSettings ionSettings = await this.GetLiveSyncIonSettingsAsync(mobileApplication, liveSyncContext).OnDefaultScheduler();
            if (!ionSettings.IsLiveSyncSupported())
            {
                return;
            }

            // The URL is built from the server address, a token for the project, its app id and
            // the chosen configuration, and the ion app is configured with it before its storage
            // is requested and registered.
            var serverAddress = this.ConfigurationService.GeneralSection.ServerAddress;
            var token = await this.LiveSyncService.GetLiveSyncToken(liveSyncContext.ProjectInfo).OnDefaultScheduler();

            string url = LiveSyncHelper.GetLiveSyncUrl(mobileDevice.Platform, mobileApplication.Framework, serverAddress, token, liveSyncContext.ProjectInfo.AppId, ionSettings.Configuration);

            await mobileApplication.ConfigureLiveSyncAsync(url).OnDefaultScheduler();

            IRemoteStorage remoteStorage = await mobileApplication.GetStorageAsync(liveSyncContext, ionSettings).OnDefaultScheduler();
            this.StorageService.RegisterStorage(mobileApplication, remoteStorage, shouldSynchronize);
        }

        private void RegisterIonStoragesForAllLiveSyncContexts()
        {
            // The ion app serves one project, so only the first registered context is queued.
            var liveSyncContext = this.LiveSyncRegistry.Items.FirstOrDefault();
            if (liveSyncContext != null)
            {
                // Captures the context now, so the queued work targets the context that was first
                // when the refresh began.
                this.workQueue.Enqueue(() => this.RegisterIonStoragesAsync(liveSyncContext, shouldSynchronize: true));
            }
        }

        private async Task<bool> ShouldRegisterIonStorageAsync(IMobileDevice mobileDevice, ProjectFramework targetFramework)
        {
            // Devices without USB ion live-sync support never get an ion storage, whatever the
            // settings say.
            if (mobileDevice.SupportsIonUsbLiveSync)
            {
                bool isIonLiveSyncEnabled = await this.SettingsService.IsIonLiveSyncEnabledAsync(mobileDevice).OnDefaultScheduler();
                return isIonLiveSyncEnabled && await mobileDevice.IsIonApplicationInstalledAsync(targetFramework).OnDefaultScheduler();
            }

            return false;
        }

        private async Task<ILiveSyncSettings> GetLiveSyncSettingsAsync(IMobileApplication mobileApplication, ILiveSyncContext liveSyncContext)
        {
            ILiveSyncSettings settings = await mobileApplication.GetLiveSyncSettingsAsync().OnDefaultScheduler();
            IProjectMetadata metadata = liveSyncContext.ProjectMetadata;
            // A configuration the project does not define is replaced by calling
            // FirstConfigurationOrDefault with "Debug", so the storage is never built with a
            // configuration missing from the project.
            if (!metadata.IsValidConfiguration(settings.Configuration))
            {
                settings.Configuration = metadata.FirstConfigurationOrDefault("Debug");
            }

            return settings;
        }

        private async Task<ILiveSyncSettings> GetLiveSyncIonSettingsAsync(IMobileApplication mobileApplication, ILiveSyncContext liveSyncContext)
        {
            ILiveSyncSettings settings = await mobileApplication.GetLiveSyncSettingsAsync().OnDefaultScheduler();
            IProjectMetadata metadata = liveSyncContext.ProjectMetadata;

            // The reported configuration is always overwritten. Example: the project has custom
            // configurations and the active one is "Release", giving "Release"; with no custom
            // configurations, or a null or blank active value, it stays "Debug".
            string configUsedForBuild = "Debug";
            string activeConfiguration = this.ProjectConfigurationService.ActiveConfiguration;

            if (metadata.HasCustomConfigurations() && !string.IsNullOrWhiteSpace(activeConfiguration))
            {
                configUsedForBuild = activeConfiguration;
            }

            settings.Configuration = configUsedForBuild;
            return settings;
        }

        private void UnregisterStorages(ILiveSyncContext liveSyncContext)
        {
            FileSystemReference rootReference = liveSyncContext.RootReference;
            // Looks up applications by the folder they synchronize, not by device, so every device
            // syncing this project is covered.
            IEnumerable<IMobileApplication> mobileApplications = this.StorageService.GetSynchronizingApplications(rootReference);

            this.UnregisterStorages(mobileApplications);
        }

        private void UnregisterStorages(IMobileDevice mobileDevice)
        {
            // Takes every registered application on the device, both project and ion, unlike the
            // two narrower methods below.
            IEnumerable<IMobileApplication> mobileApplications = this.StorageService.GetRegisteredApplications(mobileDevice);
            this.UnregisterStorages(mobileApplications);
        }

        private void UnregisterProjectStorages(IMobileDevice mobileDevice)
        {
            IEnumerable<IMobileApplication> mobileApplications = this.StorageService.GetRegisteredProjectApplications(mobileDevice);
            this.UnregisterStorages(mobileApplications);
        }

        private void UnregisterIonStoragesOnAllDevices()
        {
            // Walks the current device list and removes only ion storages, leaving project
            // storages in place.
            this.DeviceService.Devices.ForEach(this.UnregisterIonStorages);
        }

        private void UnregisterIonStorages(IMobileDevice mobileDevice)
        {
            IEnumerable<IMobileApplication> ionApplications = this.StorageService.GetRegisteredIonApplications(mobileDevice);
            this.UnregisterStorages(ionApplications);
        }

        private void UnregisterStorages(IEnumerable<IMobileApplication> mobileApplications)
        {
            // Each application is removed one by one through the storage service; an empty
            // sequence does nothing.
            foreach (IMobileApplication mobileApplication in mobileApplications)
            {
                this.StorageService.UnregisterStorage(mobileApplication);
            }
        }
    }
}
