/*
 * Reports the current tenant's edition type to analytics under the fixed category UserTenant, each
 * time a user logs in or switches account.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Modules.AuthenticationModule.Controllers
{
    internal class TenantTrackingController : IController, IPartImportsSatisfiedNotification
    {
        private const string TenantCategory = "UserTenant";

        [Import]
        public IAnalyticsService AnalyticsService { get; set; }

        [Import]
        public IAuthenticationService AuthenticationService { get; set; }

        public void OnImportsSatisfied()
        {
            this.AuthenticationService.LoggedIn += (_, __) =>
            {
                this.TrackTenant();
            };

            this.AuthenticationService.AccountChanged += (_, __) =>
            {
                this.TrackTenant();
            };
        }

        private void TrackTenant()
        {
            var tenant = this.AuthenticationService.GetTenant();
            // The tracking task is not awaited, so login and account switching do not wait for
            // analytics.
            this.AnalyticsService.TrackFeatureUsageAsync(TenantCategory, tenant.EditionType);
        }
    }
}
