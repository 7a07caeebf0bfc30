namespace Telerik.BlackDragon.Client.Services
{
    using System.Threading.Tasks;

    /// <summary>
    /// Provides extension methods that extend <see cref="IAnalyticsService"/>.
    /// </summary>
    public static class AnalyticsServiceExtensions
    {
        /// <summary>
        /// Tracks the feature usage.
        /// </summary>
        /// <param name="analyticsService">The analytics service.</param>
        /// <param name="featureValues">The feature values.</param>
        public static Task TrackFeatureUsageAsync(this IAnalyticsService analyticsService, params object[] featureValues)
        {
            // Values are joined with dots in argument order, e.g. ("Build", "Android") becomes
            // "Build.Android"; null values become empty segments.
            var featureLabel = string.Join(".", featureValues);

            return analyticsService.TrackFeatureUsageAsync(featureLabel);
        }
    }
}
