/*
 * Drives a build-wizard page that turns the current project into a live-sync address for a
 * companion app. When the page is navigated to, it fills the selectable app list for the
 * subclass's Platform and the project framework, then starts a chain that syncs the project to the
 * cloud and builds the address. Both steps wait for a context to be registered with its provider,
 * and each callback is bridged into a Task through a TaskCompletionSource. The steps run in order,
 * and a failure in either one only sets HasException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel.Composition;

using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Collections;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Mobile.Deployment;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.Mobile.Core.UI.Properties;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Client.UI.Wizard;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.Ice.Client.Configuration;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard
{
    /// <summary>
    /// Subclasses supply only Platform, which sets both the app list and the address format.
    /// </summary>
    public abstract class IonPageViewModelBase : ItemSelectionViewModel<AppInfoViewModel>, INavigationViewModel
    {
        #region Fields

        private string title;
        private string headerMessage;
        private bool hasException;
        private string ionAppPackageAddress;

        #endregion

        #region Properties

        public abstract DevicePlatform Platform { get; }

        [Import]
        public IContextProvider<IDeploymentContext> DeploymentContextProvider { get; set; }

        [Import]
        public IContextProvider<ICloudSyncContext> CloudSyncContextProvider { get; set; }

        [Import]
        public IConfigurationService ConfigurationService { get; set; }

		[Import]
		public IAnalyticsService AnalyticsService { get; set; }

        public string Title
        {
            get { return this.title; }
            set
            {
                if (this.title != value)
                {
                    this.title = value;
                    this.RaisePropertyChanged("Title");
                }
            }
        }

        public string HeaderMessage
        {
            get { return this.headerMessage; }
            set
            {
                if (this.headerMessage != value)
                {
                    this.headerMessage = value;
                    this.RaisePropertyChanged("HeaderMessage");
                }
            }
        }

        public bool HasException
        {
            get { return this.hasException; }
            set
            {
                if (this.hasException != value)
                {
                    this.hasException = value;
                    this.RaisePropertyChanged("HasException");
                }
            }
        }

        public string IonAppPackageAddress
        {
            get { return this.ionAppPackageAddress; }
            set
            {
                if (this.ionAppPackageAddress != value)
                {
                    this.ionAppPackageAddress = value;
                    this.RaisePropertyChanged("IonAppPackageAddress");
                }
            }
        }

        /// <summary>
        /// This is a constant, so every subclass reports live sync as supported.
        /// </summary>
        public bool IsServerLiveSyncSupported { get { return true; } }

        #endregion

        #region Methods

        /// <summary>
        /// Rebuilds the page state on every visit: the previous selection is dropped and
        /// ProtectedItems is replaced with a fresh list.
        /// </summary>
        public void OnNavigating(object data)
        {
            var framework = this.DeploymentContextProvider.Context.ProjectMetadata.GetFramework();
            var items = AppInfoViewModel.Create(this.Platform, framework);

            this.SelectedItems.Clear();
            this.ProtectedItems.Clear();
            this.ProtectedItems.AddRange(items);

            // First throws if AppInfoViewModel.Create returned no DeveloperApp entry, so the title
            // depends on that entry existing.
            var developerAppInfo = this.ProtectedItems.First(item => item.CategoryType == AppCategoryType.DeveloperApp);
            this.Title = string.Format(Resources.IonPageTitle, developerAppInfo.ShortTitle, developerAppInfo.ShortSuffix);
            this.HeaderMessage = string.Format(Resources.IonPageHeaderMessage, developerAppInfo.ShortTitle, developerAppInfo.ShortSuffix);

            // This call is not awaited, so navigation returns at once and the outcome shows up
            // later through IsBusy, IonAppPackageAddress and HasException.
            this.ShowQRCode();
        }

        /// <summary>
        /// Clears HasException at the start so a retry does not show an old failure.
        /// </summary>
        protected async Task ShowQRCode()
        {
            try
            {
                this.HasException = false;
                this.IsBusy = true;

                // Must finish before the address is built, so the address refers to the synced
                // project.
                await this.SynchronizeProjectAsync();

				this.AnalyticsService.TrackFeatureUsageAsync("Build", "AppBuilder companion app");

                this.IonAppPackageAddress = await this.GetIonAppPackageAddressAsync();
            }
            catch
            {
                // Any exception from the sync, the analytics call or address generation ends up
                // here, and IonAppPackageAddress keeps its previous value.
                this.HasException = true;
            }
            finally
            {
                // Wipes the step text that SynchronizeProjectAsync and
                // GetIonAppPackageAddressAsync set, on success or failure.
                this.BusyContent = null;
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// The returned task finishes only after the registration callback runs and the sync ends,
        /// so ShowQRCode waits until a cloud sync context is registered.
        /// </summary>
        private Task SynchronizeProjectAsync()
        {
            var taskCompletionSource = new TaskCompletionSource();

            this.BusyContent = "Synchronizing project ...";
            this.CloudSyncContextProvider.SubscribeForContextRegistered(cloudSyncContext => this.SynchronizeProjectCoreAsync(cloudSyncContext, taskCompletionSource));
            return taskCompletionSource.Task;
        }

        /// <summary>
        /// An exception from SyncProjectAsync is passed to the completion source, so the awaiting
        /// caller fails instead of waiting.
        /// </summary>
        private async Task SynchronizeProjectCoreAsync(ICloudSyncContext cloudSyncContext, TaskCompletionSource taskCompletionSource)
        {
            try
            {
                await cloudSyncContext.SyncProjectAsync();
                taskCompletionSource.SetResult();
            }
            catch (Exception ex)
            {
                taskCompletionSource.SetException(ex);
            }
        }

        private Task<string> GetIonAppPackageAddressAsync()
        {
            var taskCompletionSource = new TaskCompletionSource<string>();

            this.BusyContent = "Generating ...";
            this.DeploymentContextProvider.SubscribeForContextRegistered(deploymentContext => this.GetIonAppPackageAddressCoreAsync(deploymentContext, taskCompletionSource));
            return taskCompletionSource.Task;
        }

        /// <summary>
        /// Reports the result or any exception through the completion source, because the
        /// subscription callback's own task is not observed by ShowQRCode.
        /// </summary>
        private async Task GetIonAppPackageAddressCoreAsync(IDeploymentContext deploymentContext, TaskCompletionSource<string> taskCompletionSource)
        {
            try
            {
                var framework = deploymentContext.ProjectMetadata.GetFramework();
                var serverAddress = this.ConfigurationService.GeneralSection.ServerAddress;
                var liveSyncToken = await deploymentContext.GetLiveSyncToken();
                var appId = deploymentContext.ProjectInfo.AppId;
                var configuration = deploymentContext.Configuration;
                // If the context has no Configuration, for example when
                // ConfigurationSelectionViewModel found no custom configurations, the context's
                // BuildConfiguration is used instead.
                if (string.IsNullOrEmpty(configuration))
                {
                    configuration = deploymentContext.BuildConfiguration;
                }
                var url = LiveSyncHelper.GetLiveSyncUrl(this.Platform, framework, serverAddress, liveSyncToken, appId, configuration);
                taskCompletionSource.SetResult(url);
            }
            catch (Exception ex)
            {
                taskCompletionSource.SetException(ex);
            }
        }

        #endregion
    }
}
