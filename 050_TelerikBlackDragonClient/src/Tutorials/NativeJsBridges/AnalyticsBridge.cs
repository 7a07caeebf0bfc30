/*
 * Lets the tutorials page report feature usage. The tracking task is started and not awaited, so
 * the call returns at once.
 */
namespace Telerik.BlackDragon.Client.Tutorials.NativeJsBridges
{
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Services;

    [Export]
    public class AnalyticsBridge
    {
        [Import]
        public IAnalyticsService AnalyticsService { get; set; }

        public void TrackFeatureUsage(string featureName)
        {
            AnalyticsService.TrackFeatureUsageAsync(featureName);
        }
    }
}
