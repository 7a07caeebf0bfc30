/*
 * Interaction predicate exported through MEF. It allows an interaction when its metadata names no
 * feature, or when the imported availability service reports that feature as available; the
 * service is only consulted for a non-empty FeatureId, so it must be composed before that happens.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Modules.AuthenticationModule.ComponentModel
{
	[Export(typeof(IInteractionPredicate))]
	internal class FeaturePredicate : InteractionPredicateBase<IFeatureMetadata>
	{
		[Import]
		public IFeatureAvailabilityService FeatureAvailabilityService
		{
			get;
			set;
		}

		protected override bool IsSupportedCore(IFeatureMetadata featureMetadata)
		{
			return string.IsNullOrEmpty(featureMetadata.FeatureId) || this.FeatureAvailabilityService.IsFeatureAvailable(featureMetadata.FeatureId);
		}
	}
}
