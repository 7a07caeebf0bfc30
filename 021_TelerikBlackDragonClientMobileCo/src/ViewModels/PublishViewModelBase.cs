/*
 * Base view model for publishing an app for one platform, exposed through BuildCommand. Running
 * the command tracks the feature use, gets build request data, builds the current project in the
 * cloud and downloads the package, validates the result for this platform, then runs an
 * overridable post-build action. Every outcome, success or failure, is packed into a BuildResult
 * and handed to NavigationRequested with NextPageIdentifier, so the next page decides how to show
 * it. The busy state wraps the whole build and refreshes the command's availability.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Mobile.Extensions;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Client.UI.Wizard;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Tasks;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
    public abstract class PublishViewModelBase : BusyViewModel, INavigationEventSource
    {
        private readonly DelegateCommand buildCommand;

        protected abstract DevicePlatform Platform { get; }

        public event EventHandler<NavigationEventArgs> NavigationRequested;

        public DelegateCommand BuildCommand
        {
            get { return this.buildCommand; }
        }

        protected abstract string NextPageIdentifier { get; }

        [Import]
        public IBuildManager BuildManager { get; set; }

        [Import]
        public IProgressMonitor ProgressMonitor { get; set; }

        [Import]
        public IAnalyticsService AnalyticsService
        {
            get;
            set;
        }

        [Import]
        public IContextProvider<Client.Mobile.Deployment.IDeploymentContext> DeploymentContextProvider
        {
            get;
            set;
        }

        public PublishViewModelBase()
        {
            // CanBuild is supplied by the derived class and is re-queried whenever the busy state
            // changes.
            this.buildCommand = new DelegateCommand(this.BuildPackage, this.CanBuild);
        }

        protected abstract bool CanBuild();

        protected void BuildPackage()
        {
            // The core runs as a busy action with the "Building..." message, so IsBusy is set for
            // its whole duration.
            ExecuteBusyActionAsync(() => this.BuildPackageCore(), "Building...");
        }

        private async Task BuildPackageCore()
        {
            // Created before the try so that both the success path and the catch block fill the
            // same result that is passed on to navigation.
            BuildResult result = new BuildResult();

            try
            {
                // Records a "Publish" feature use tagged with the platform name before the build
                // is requested.
                this.AnalyticsService.TrackFeatureUsageAsync("Publish", this.Platform.ToString());
                BuildRequestData buildRequestData = await this.GetBuildRequestDataAsync();

                BuildSummary buildSummary = await this.BuildManager.BuildCurrentProjectAndDownloadApplication(
                    buildRequestData, this.Platform);

                string message;
                // On failure Validate supplies a message, which becomes the result's exception.
                if (buildSummary.Validate(this.Platform, out message))
                {
                    // The downloaded package for this platform is stored before the post-build
                    // action runs, so it is kept even if that action then fails.
                    result.PackageContents = buildSummary.BuildResultByPlatform[this.Platform].LocalPackageContents;
                    var publishActionSummary = await this.ExecutePostBuildActionAsync(buildSummary);
                    // A non-success post-build action turns its error message into the result's
                    // exception.
                    if (publishActionSummary.ActionStatus != PublishActionStatus.Success)
                        result.Exception = new Exception(publishActionSummary.ErrorMessage);
                }
                else
                {
                    result.Exception = new Exception(message);
                }
            }
            catch (Exception exception)
            {
                // Failures from request creation, the build, validation or the post-build action
                // are caught here and stored rather than propagated.
                result.Exception = exception;
            }
            // Runs after both paths, so the next page is reached with either the package contents
            // or the exception.
            this.RaiseNavigationRequested(result);
        }

        /// <summary>
        /// Default post-build action does nothing and reports success; derived classes override it
        /// to publish the package.
        /// </summary>
        protected virtual Task<PublishActionSummary> ExecutePostBuildActionAsync(BuildSummary buildSummary)
        {
            return TaskHelpers.FromResult(PublishActionSummary.Success);
        }

        protected BuildRequestData CreateBuildRequest()
        {
            return this.DeploymentContextProvider.Context.CreateBuildRequest(this.Platform);
        }

        /// <summary>
        /// Default request comes straight from the deployment context; derived classes override to
        /// build the request asynchronously.
        /// </summary>
        protected virtual Task<BuildRequestData> GetBuildRequestDataAsync()
        {
            BuildRequestData buildRequestData = CreateBuildRequest();
            return Task.FromResult(buildRequestData);
        }

        protected override void OnIsBusyChanged()
        {
            // Lets bound controls re-query CanBuild each time the busy state flips.
            this.buildCommand.RaiseCanExecuteChanged();

            base.OnIsBusyChanged();
        }

        private void RaiseNavigationRequested(object content)
        {
            // The handler is copied to a local so a subscriber removed between the null check and
            // the call cannot cause a null invocation.
            var handler = this.NavigationRequested;

            if (handler != null)
            {
                handler(this, new NavigationEventArgs(this.NextPageIdentifier, content));
            }
        }
    }
}
