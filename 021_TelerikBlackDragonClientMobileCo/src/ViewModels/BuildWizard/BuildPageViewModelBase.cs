/*
 * Runs a build page of a wizard. OnNavigating takes the BuildRequestData, tags it with the derived
 * page's Platform, and turns server LiveSync on only for a "Debug" build configuration.
 * BuildAndSetQRCodeAsync, also reached through RebuildCommand, builds and downloads the project
 * and validates the summary. It then stores the package and, when the page shows a QR code,
 * resolves a LiveSync URL into PackageLink. Failures are shown through SetBuildException.
 * Navigation must come before a build, because the build and the package address both read
 * BuildRequestData.
 */
namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard
{
    using System;
    using System.ComponentModel.Composition;
    using StringExtensions = global::Telerik.BlackDragon.StringExtensions;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using Telerik.BlackDragon.Client.Mobile.Deployment;
    using Telerik.BlackDragon.Client.Mobile.Services;
    using Telerik.BlackDragon.Client.UI.Commands;
    using Telerik.BlackDragon.Common.Data;
    using Telerik.BlackDragon.Common.Data.MobileService;
    using Telerik.Ice.Client.Configuration;

    /// <summary>
    /// The build page control view model.
    /// </summary>
    public abstract class BuildPageViewModelBase : DownloadViewModelBase
    {
        protected const string SeeTheLogMessage = "See the log for more information.";
        private readonly DelegateCommand rebuildCommand;
        private bool isServerLiveSyncSupported;
        private bool hasPreviousBuild;
        private string packageLink;
        private BuildRequestData buildRequestData;

        /// <summary>
        /// Initializes a new instance of the <see cref="BuildPageViewModelBase"/> class.
        /// </summary>
        public BuildPageViewModelBase()
        {
            // Rebuild is enabled only while not busy; OnIsBusyChanged raises CanExecuteChanged so
            // this follows IsBusy.
            this.rebuildCommand = new DelegateCommand(this.Rebuild, () => !this.IsBusy);
        }

        [Import]
        public IContextProvider<IDeploymentContext> DeploymentContextProvider { get; set; }

        [Import]
        public IConfigurationService ConfigurationService { get; set; }

        [Import]
        public ILiveSyncService LiveSyncService { get; set; }

        [Import]
        public IBuildManager BuildManager { get; set; }

        public ICommand RebuildCommand
        {
            get { return this.rebuildCommand; }
        }

        public bool HasPreviousBuild
        {
            get { return this.hasPreviousBuild; }

            set
            {
                if (this.hasPreviousBuild != value)
                {
                    this.hasPreviousBuild = value;
                    this.RaisePropertyChanged("HasPreviousBuild");
                }
            }
        }

        public string PackageLink
        {
            get { return this.packageLink; }

            set
            {
                if (this.packageLink != value)
                {
                    this.packageLink = value;
                    this.RaisePropertyChanged("PackageLink");
                }
            }
        }

        public bool IsServerLiveSyncSupported
        {
            get { return this.isServerLiveSyncSupported; }

            // Set only from OnNavigating, based on the request's build configuration.
            private set
            {
                if (this.isServerLiveSyncSupported != value)
                {
                    this.isServerLiveSyncSupported = value;
                    this.RaisePropertyChanged("IsServerLiveSyncSupported");
                }
            }
        }

        protected BuildRequestData BuildRequestData
        {
            get { return this.buildRequestData; }
        }

        /// <summary>
        /// Supplied by each derived page; it tags the request, validates the summary and picks the
        /// build result for this page.
        /// </summary>
        protected abstract DevicePlatform Platform { get; }

        public virtual bool ShouldShowQRCode
        {
            get { return true; }
        }

        /// <summary>
        /// Empty means the LiveSync URL is used as is; otherwise the URL is escaped and appended to
        /// this prefix.
        /// </summary>
        protected virtual string PlatformSpecificPath
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Becomes the path segment after /Mist/MobilePackage/ in the package address.
        /// </summary>
        protected virtual string MobilePackageType
        {
            get { return "package"; }
        }

        protected async Task BuildAndSetQRCodeAsync()
        {
            try
            {
                // Turning IsBusy on clears the previous build data and disables RebuildCommand
                // through OnIsBusyChanged.
                this.IsBusy = true;
                var buildSummary = await this.BuildManager.BuildCurrentProjectAndDownloadApplication(this.BuildRequestData, this.Platform);
                
                string errormessage;
                // On failure Validate reports the reason through errormessage, which is shown
                // instead of a result.
                if (buildSummary.Validate(this.Platform, out errormessage))
                {
                    await this.SetBuildResultAsync(buildSummary);
                }
                else
                {
                    this.SetBuildException(errormessage);
                }
            }
            catch (Exception ex)
            {
                // Any exception from building, downloading or resolving the LiveSync URL is shown
                // as a build error and not rethrown.
                this.SetBuildException(ex.Message); 
            }
            finally
            {
                this.IsBusy = false;
                // Runs on success and failure alike, so HasPreviousBuild is true after the first
                // attempt whatever its outcome.
                this.HasPreviousBuild = true;
            }
        }

        protected override void OnNavigating(object data)
        {
            base.OnNavigating(data);
            // The navigation data must be a BuildRequestData; any other non-null type throws
            // InvalidCastException here.
            this.buildRequestData = (BuildRequestData)data;
            this.BuildRequestData.SetPlatform(this.Platform);

            var buildConfiguration = this.buildRequestData.Properties["BuildConfiguration"];
            // The comparison is ordinal and ignores case, so "debug" or "DEBUG" also enable server
            // LiveSync; any other value disables it.
            this.IsServerLiveSyncSupported = StringExtensions.EqualsOrdinalIgnoreCase(buildConfiguration, "Debug");
        }

        private async Task SetBuildResultAsync(BuildSummary buildSummary)
        {
            // This is the result for this page's platform, which Validate has already accepted.
            var package = buildSummary.BuildResultByPlatform[this.Platform];
            this.SetBuiltPackage(package.LocalPackageContents);

            if (this.ShouldShowQRCode)
            {
                this.PackageLink = await this.GetLiveSyncUrlAsync(package, buildSummary.LiveSyncToken);
            }
        }

        private void Rebuild()
        {
            // The task is not awaited because the command action returns void;
            // BuildAndSetQRCodeAsync catches its own exceptions.
            this.BuildAndSetQRCodeAsync();
        }

        protected override void OnIsBusyChanged()
        {
            if (IsBusy)
            {
                // Clears only on entering the busy state, so old results vanish when a new build
                // starts and new ones stay after it ends.
                this.ClearPreviousBuildData();
            }

            this.rebuildCommand.RaiseCanExecuteChanged();
            base.OnIsBusyChanged();
        }

        private async Task<string> GetLiveSyncUrlAsync(PackageBuildResult package, string liveSyncToken)
        {
            var mobilePackageAddress = this.CreateMobilePackageAddress(package, liveSyncToken);
            var liveSyncUrl = await this.LiveSyncService.GetLiveSyncUrl(mobilePackageAddress);

            var address = liveSyncUrl;
            return string.IsNullOrEmpty(this.PlatformSpecificPath) ? address : this.PlatformSpecificPath + Uri.EscapeDataString(address);
        }

        private string CreateMobilePackageAddress(PackageBuildResult package, string liveSyncToken)
        {
            // WP8 packages whose path is already in URL form are addressed directly, without the
            // server route or token.
            if (this.Platform == DevicePlatform.WP8 && package.IsUrlPathFormat())
            {
                return package.PackagePath;
            }

            // Path and token are escaped twice, so "a b" becomes "a%20b" and then "a%2520b"; the
            // project configuration is inserted as it stands.
            return string.Format(
                "{0}/Mist/MobilePackage/{1}?packagePath={2}&token={3}&projectConfiguration={4}",
                this.ConfigurationService.GeneralSection.ServerAddress,
                this.MobilePackageType,
                Uri.EscapeDataString(Uri.EscapeDataString(package.PackagePath)),
                Uri.EscapeDataString(Uri.EscapeDataString(liveSyncToken)),
                this.buildRequestData.Properties["ProjectConfiguration"]);
        }
    }
}
