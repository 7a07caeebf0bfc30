/*
 * Builds the project currently selected in Solution Explorer and reports the outcome through four
 * events. The public method raises BuildStarted and sets the accepted result forms on the request.
 * It then hands off to a private helper that records analytics, builds through the project node
 * and caches the summary behind LastBuildSummary. The summary's status picks which closing event
 * fires, and an exception raises BuildFailed and is then rethrown.
 */
using System;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Common.Data;
using System.ComponentModel.Composition;
using System.Linq;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.Build
{
    [Export(typeof (IBuildManager))]
    public class BuildManager : IBuildManager
    {
        private BuildSummary lastBuildSummary;

        [Import]
        public ISolutionExplorerSelectionService SolutionService { get; set; }

        [Import]
        public IAnalyticsService AnalyticsService { get; set; }

        public BuildSummary LastBuildSummary => this.lastBuildSummary;

        public event EventHandler BuildStarted;

        public event EventHandler BuildCompleted;

        public event EventHandler BuildCanceled;

        public event EventHandler BuildFailed;

        public async Task<BuildSummary> BuildCurrentProjectAndDownloadApplication(BuildRequestData buildRequestData, params DevicePlatform[] devicePlatforms)
        {
            this.RaiseBuildStarted();

            try
            {
                // Packages are accepted both downloaded to a local path and as a URL, whatever platforms
                // were passed in.
                buildRequestData.SetAcceptResults(new[]
                {
                    AcceptResultsEnum.LocalPath,
                    AcceptResultsEnum.Url
                });
                BuildSummary summary = await this.BuildAndDownloadAsync(buildRequestData, devicePlatforms);

                // Any other status raises no closing event, and the summary is still returned.
                switch (summary.Status)
                {
                    case TargetResultStatus.Failure:
                        this.RaiseBuildFailed();
                        break;

                    // A skipped build is reported to listeners as a cancellation.
                    case TargetResultStatus.Skipped:
                        this.RaiseBuildCanceled();
                        break;

                    case TargetResultStatus.Success:
                        this.RaiseBuildCompleted();
                        break;
                }

                return summary;
            }
            catch (Exception)
            {
                // Raised before rethrowing, so listeners that saw BuildStarted also see the build
                // end.
                this.RaiseBuildFailed();
                throw;
            }
        }

        private async Task<BuildSummary> BuildAndDownloadAsync(BuildRequestData buildRequestData,
            params DevicePlatform[] devicePlatforms)
        {
            // The short names are sorted and joined with ", " into the analytics label. The
            // platforms affect only this label, because the build uses just the request's
            // properties.
            string buildPlatforms = string.Join(", ", Telerik.BlackDragon.EnumerableExtensions.Sort<string>(devicePlatforms.Select(x=>x.GetDisplayShortName())).ToArray<string>());
            // The returned task is not awaited, so tracking does not hold up the build.
            this.AnalyticsService.TrackFeatureUsageAsync("Build", buildPlatforms);
            WelmelinProjectNode currentProject = this.SolutionService.CurrentProject<WelmelinProjectNode>();
            BuildSummary summary = await currentProject.Build(buildRequestData.Properties);
            // Set only after Build returns, so a build that throws leaves the previous summary in
            // LastBuildSummary.
            this.lastBuildSummary = summary;
            return summary;
        }

        private void RaiseBuildStarted()
        {
            BuildStarted?.Invoke(this, EventArgs.Empty);
        }

        private void RaiseBuildCompleted()
        {
            BuildCompleted?.Invoke(this, EventArgs.Empty);
        }

        private void RaiseBuildCanceled()
        {
            BuildCanceled?.Invoke(this, EventArgs.Empty);
        }

        private void RaiseBuildFailed()
        {
            this.BuildFailed?.Invoke(this, EventArgs.Empty);
        }
    }
}
