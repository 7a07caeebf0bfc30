/*
 * Supplies analytics settings, taken from the imported simulator configuration, as tasks that are
 * already complete. Feature tracking and exception tracking count as enabled only when an account
 * code is present and the matching configuration flag is set.
 */
namespace Telerik.BlackDragon.Client.Simulator.Analytics
{
    using System.ComponentModel.Composition;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Client.Analytics;
    using Telerik.BlackDragon.Client.Mobile;

    /// <summary>
    /// Exported under the interface type, so any importer of IAnalyticsConfigurationProvider
    /// receives this simulator variant.
    /// </summary>
    [Export(typeof(IAnalyticsConfigurationProvider))]
    internal class SimulatorAnalyticsConfigurationProvider : IAnalyticsConfigurationProvider
    {
        [Import]
        public SimulatorConfiguration SimulatorConfiguration { get; set; }

        public Task<string> GetAnalyticsProjectAccountCodeAsync()
        {
            return Task.FromResult(this.SimulatorConfiguration.AnalyticsAccountCode);
        }

        public Task<bool> GetIsFeatureTrackingEnabledAsync()
        {
            // Example: an empty account code with IsFeatureTrackingEnabled set to true yields
            // false. Both conditions must hold.
            var isFeatureTrackingEnabled = this.HasAccountCode && this.SimulatorConfiguration.IsFeatureTrackingEnabled;
            return Task.FromResult(isFeatureTrackingEnabled);
        }

        public Task<bool> GetIsExceptionTrackingEnabledAsync()
        {
            var isExceptionTrackingEnabled = this.HasAccountCode && this.SimulatorConfiguration.IsExceptionTrackingEnabled;
            return Task.FromResult(isExceptionTrackingEnabled);
        }

        public string AnalyticsProjectAccountCode
        {
            get
            {
                return this.SimulatorConfiguration.AnalyticsAccountCode;
            }
        }

        private bool HasAccountCode
        {
            get
            {
                // A null code and an empty code both count as missing. A code of only whitespace
                // counts as present.
                return !string.IsNullOrEmpty(this.AnalyticsProjectAccountCode);
            }
        }
    }
}
