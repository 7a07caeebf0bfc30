using System;

namespace Telerik.BlackDragon.Client.Services
{
    /// <summary>
    /// Provides methods whether a feature is available for usage.
    /// </summary>
    public interface IFeatureAvailabilityService
    {
        /// <summary>
        /// Occurs the available tenant features have changed and should be retrieved again to get the current availability.
        /// </summary>
        event EventHandler AvailableTenantFeaturesChanged;

        /// <summary>
        /// Checks if a given tenant quota is available.
        /// </summary>
        /// <param name="quotaIdentifier">Identifier (e.g. platform) of the quota.</param>
        bool IsTenantQuotaAvailable(string quotaIdentifier);

        /// <summary>
        /// Checks if a service-specific tenant feature is available.
        /// </summary>
        /// <param name="serviceType">Type of the service (e.g. LiveSync).</param>
        /// <param name="featureIdentifier">Identifier (e.g. Version2) of the feature.</param>
        bool IsTenantFeatureAvailable(string serviceType, string featureIdentifier);

        /// <summary>
        /// Checks if a feature is available.
        /// </summary>
        /// <param name="featureIdentifier">Identifier (e.g. PublishToDevice) of the feature.</param>
        bool IsFeatureAvailable(string featureIdentifier);
    }
}
