using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Simulator
{
    /// <summary>
    /// Tracks the simulator's features under one "Simulator" prefix.
    /// </summary>
    public static class SimulatorAnalyticsServiceExtensions
    {
        /// <summary>
        /// ("Commands", "Rotate left") is tracked as "Simulator.Commands.Rotate left".
        /// </summary>
        public static Task TrackSimulatorFeatureUsage(this IAnalyticsService analyticsService, params object[] featureValues)
        {
            return analyticsService.TrackFeatureUsageAsync(new object[] { "Simulator" }.Concat(featureValues).ToArray());
        }
    }
}
