/*
 * Decides whether a tenant account may use the extension: the account must not be expired, and its
 * feature map must hold a true VisualStudioExt entry. It is exported as one shared instance.
 */
using Telerik.BlackDragon.Client.Modules.AuthenticationModule.Services;
using Telerik.BlackDragon.Common.Data;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.Authentication.Services
{
    [Export(typeof(IAccountEligibilityService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class AccountEligibilityService : IAccountEligibilityService
    {
        public bool IsAccountEligible(Tenant account)
        {
            return !account.IsExpired() && AccountEligibilityService.IsEditionTypeSufficient(account);
        }

        private static bool IsEditionTypeSufficient(Tenant account)
        {
            // A missing feature key falls back to false, the default for bool, so the account is
            // not eligible.
            var hasVsAccess = account.Features.GetValueOrDefault("VisualStudioExt");
            return hasVsAccess;
        }
    }
}
