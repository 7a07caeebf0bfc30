/*
 * Builds account page addresses for a tenant by joining the configured server address with a path
 * read from application resources. The path depends on the tenant's license state. The resource
 * provider is resolved from the service locator once, on first use, and then shared by every call.
 */
using System;
using Telerik.Ice.Client.Configuration;
using Telerik.BlackDragon.Client.UI.Services;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.ServiceLocation;

namespace Telerik.BlackDragon.Client.UI.Extensions
{
    public static class TenantExtensions
    {
        /// <summary>
        /// The lookup is deferred until a path is first read, so the service locator only has to be
        /// ready by then, not when the type loads.
        /// </summary>
        private static readonly Lazy<IApplicationResourcesProvider> applicationResourcesProvider = new Lazy<IApplicationResourcesProvider>(
            () => { return ServiceLocator.Current.GetInstance<IApplicationResourcesProvider>(); });

        private static IApplicationResourcesProvider ApplicationResourcesProvider
        {
            get { return applicationResourcesProvider.Value; }
        }

        private static object AccountTrialPath
        {
            get
            {
                return ApplicationResourcesProvider.Resources["AccountTrialPath"];
            }
        }

        private static object AccountSubscriptionPath
        {
            get
            {
                return ApplicationResourcesProvider.Resources["AccountSubscriptionPath"];
            }
        }

        private static object AccountRenewPath
        {
            get
            {
                return ApplicationResourcesProvider.Resources["AccountRenewPath"];
            }
        }

        private static object AccountPlatformPath
        {
            get
            {
                return ApplicationResourcesProvider.Resources["AccountPlatformPath"];
            }
        }

        public static string GetAccountUri(this Tenant tenant)
        {
            // The path is an object, so string.Concat turns it into text, and a null resource adds
            // nothing.
            return string.Concat(ConfigurationService.Current.GeneralSection.ServerAddress, GetAddressPath(tenant));
        }

        public static string GetPlatformAccountUri(this Tenant tenant)
        {
            return string.Concat(ConfigurationService.Current.GeneralSection.ServerAddress, AccountPlatformPath);
        }

        private static object GetAddressPath(Tenant tenant)
        {
            // Trial is checked first, so a soft-expired trial tenant still gets the trial path.
            // Renew applies only to soft-expired tenants that are not on a trial, and every other
            // tenant gets the subscription path.
            if (tenant.LicenseType == LicenseType.Trial)
            {
                return AccountTrialPath;
            }
            else if (tenant.IsSoftExpired())
            {
                return AccountRenewPath;
            }
            else
            {
                return AccountSubscriptionPath;
            }
        }
    }
}
