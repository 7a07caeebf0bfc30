/*
 * Supplies, asynchronously, the monitor's project account code and whether feature and exception
 * tracking are enabled.
 */
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Analytics
{
    public interface IAnalyticsConfigurationProvider
    {
        Task<string> GetAnalyticsProjectAccountCodeAsync();

        Task<bool> GetIsFeatureTrackingEnabledAsync();

        Task<bool> GetIsExceptionTrackingEnabledAsync();
    }
}
