/*
 * Decides whether an interaction tagged with tenant feature metadata is supported, by asking the
 * feature availability service about a user quota, a named feature of a service type, or both.
 * After composition it listens for changes to the tenant's available features and raises a
 * condition change, so whoever evaluates the predicate can ask again.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Modules.AuthenticationModule.ComponentModel
{
    [Export(typeof(IInteractionPredicate))]
    internal class TenantFeaturePredicate : InteractionPredicateBase<ITenantFeatureMetadata>, IPartImportsSatisfiedNotification
    {
        [Import]
        public IFeatureAvailabilityService FeatureAvailabilityService { get; set; }

        public void OnImportsSatisfied()
        {
            this.FeatureAvailabilityService.AvailableTenantFeaturesChanged += this.OnAvailableFeaturesChanged;
        }

        private void OnAvailableFeaturesChanged(object sender, System.EventArgs eventArgs)
        {
            this.RaiseConditionChanged();
        }

        protected override bool IsSupportedCore(ITenantFeatureMetadata featureMetadata)
        {
            // When both a quota and a feature are given, either one being available is enough. A
            // quota alone must be available, and a feature alone must be available. With neither
            // given, the interaction is always supported.
            if (featureMetadata.IsQuotaSpecified() && featureMetadata.IsFeatureSpecified())
            {
                return this.IsTenantQuotaAvailable(featureMetadata) || this.IsTenantFeatureAvailable(featureMetadata);
            }

            if (featureMetadata.IsQuotaSpecified())
            {
                return this.IsTenantQuotaAvailable(featureMetadata);
            }

            return !featureMetadata.IsFeatureSpecified() || this.IsTenantFeatureAvailable(featureMetadata);
        }

        private bool IsTenantQuotaAvailable(ITenantFeatureMetadata featureMetadata)
        {
            return this.FeatureAvailabilityService.IsTenantQuotaAvailable(featureMetadata.UserQuota);
        }

        private bool IsTenantFeatureAvailable(ITenantFeatureMetadata featureMetadata)
        {
            return this.FeatureAvailabilityService.IsTenantFeatureAvailable(featureMetadata.ServiceType, featureMetadata.FeatureName);
        }
    }
}
