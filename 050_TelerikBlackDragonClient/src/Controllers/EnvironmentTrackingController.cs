/*
 * When MEF finishes imports, sends two feature-usage events to analytics. The first records the
 * full Visual Studio version string, and the second records the edition under a category keyed by
 * major version.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Controllers
{
    internal sealed class EnvironmentTrackingController : IController, IPartImportsSatisfiedNotification
    {
        private const string VersionCategory = "VSVersion";
        /// <summary>
        /// Used as a prefix: a major version of 12 gives the category "VSEdition_12".
        /// </summary>
        private const string EditionCategory = "VSEdition_";

        [Import]
        public IAnalyticsService AnalyticsService { get; set; }

        public void OnImportsSatisfied()
        {
            var iVSVersion = VSEnvironment.VisualStudioVersion;

            // Runs in OnImportsSatisfied because AnalyticsService must already be set.
            this.AnalyticsService.TrackFeatureUsageAsync(
                VersionCategory,
                iVSVersion.OriginalVersionString);

            this.AnalyticsService.TrackFeatureUsageAsync(
                string.Concat(EditionCategory, iVSVersion.MajorVersion),
                VSEnvironment.VisualStudioEdition);
        }
    }
}
