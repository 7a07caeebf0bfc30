using System;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Services
{
    /// <summary>
    /// Provides methods for initializing, tracking and logging different events.
    /// </summary>
    public interface IAnalyticsService
    {
        Task TrackFeatureUsageAsync(string featureName);
        Task TrackExceptionAsync(Exception exception, string contextMessage);
        void StopTracking();
        void CloseSession();
    }
}
