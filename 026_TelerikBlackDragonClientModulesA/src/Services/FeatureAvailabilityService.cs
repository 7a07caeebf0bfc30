/*
 * Answers whether features are enabled from two sources: global flags read once from
 * configuration, and per-tenant lists refreshed on each authorization. HandleAuthorizationAsync
 * stores the tenant's own enabled features under the empty-string key, fetches lists for "tap" and
 * "appbuilder" in parallel under their service types, and raises AvailableTenantFeaturesChanged
 * after all finish. Before the first authorization every tenant check returns false.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.Ice.Client.Configuration;

namespace Telerik.BlackDragon.Client.Modules.AuthenticationModule.Services
{
    [Export(typeof(IFeatureAvailabilityService))]
	[Export(typeof(IAuthorizationHandler))]
	internal class FeatureAvailabilityService : IFeatureAvailabilityService, IAuthorizationHandler
	{
		private static readonly IEnumerable<string> trackedServices = new[]
		{
			"tap",
			"appbuilder"
		};

        private readonly IRemoteFeatureService remoteFeatureService;
        private readonly Dictionary<string, bool> availableFeatures;
		/// <summary>
		/// Concurrent and case-insensitive because the parallel loads write here while queries may
		/// read.
		/// </summary>
		private readonly ConcurrentDictionary<string, IEnumerable<string>> availableTenantFeatures = new ConcurrentDictionary<string, IEnumerable<string>>(StringComparer.OrdinalIgnoreCase);

		public event EventHandler AvailableTenantFeaturesChanged;

        [ImportingConstructor]
        public FeatureAvailabilityService(IConfigurationService configurationService, IRemoteFeatureService remoteFeatureService)
        {
            this.remoteFeatureService = remoteFeatureService;
            // ToDictionary throws if two configured features share a name.
            this.availableFeatures = configurationService.GeneralSection.Features.ToDictionary(item => item.Name, item => item.Enabled);
        }

		public bool IsTenantQuotaAvailable(string quotaIdentifier)
		{
			return IsTenantFeatureAvailable(string.Empty, quotaIdentifier);
		}

		public bool IsTenantFeatureAvailable(string serviceType, string featureIdentifier)
		{
			IEnumerable<string> availableFeatures;
			// An unknown service type or a missing feature both yield false.
			return availableTenantFeatures.TryGetValue(serviceType, out availableFeatures) && availableFeatures.Contains(featureIdentifier, StringComparer.OrdinalIgnoreCase);
		}

		public bool IsFeatureAvailable(string featureIdentifier)
		{
			bool isAvailable;
			if (availableFeatures.TryGetValue(featureIdentifier, out isAvailable))
			{
				return isAvailable;
			}

            // Features absent from configuration count as enabled.
            return true;
		}

		public async Task HandleAuthorizationAsync(IUser user)
		{
			await LoadAvailableTenantFeaturesAsync(user.Tenant).OnDefaultScheduler();
			this.RaiseAvailableFeaturesChanged();
		}

		private async Task LoadAvailableTenantFeaturesAsync(Tenant tenant)
		{
			// Sets the enabled features for the tenant
			var tenantFeatures = tenant.Features.Where(feature => feature.Value).Select(feature => feature.Key);
			SetAvailableTenantFeatures(string.Empty, tenantFeatures);

			var tasks = trackedServices.Select(serviceType => LoadServiceFeaturesAsync(tenant.Id, serviceType));
			// If any remote call fails, WhenAll faults, the event is not raised, and lists already
			// stored stay in place.
			await Task.WhenAll(tasks).OnDefaultScheduler();
		}

		private async Task LoadServiceFeaturesAsync(string accountId, string serviceType)
		{
			var features = await this.remoteFeatureService.GetFeatures(accountId, serviceType).OnDefaultScheduler();
			SetAvailableTenantFeatures(serviceType, features);
		}

		private void SetAvailableTenantFeatures(string serviceType, IEnumerable<string> featureIdentifiers)
		{
			// ToArray materializes the lazy query so the stored list is fixed.
			this.availableTenantFeatures[serviceType] = featureIdentifiers.ToArray();
		}

		private void RaiseAvailableFeaturesChanged()
		{
			EventHelper.RaiseEvent(this, this.AvailableTenantFeaturesChanged);
		}
	}
}
