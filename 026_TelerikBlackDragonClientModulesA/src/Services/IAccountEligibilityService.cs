/*
 * Answers yes or no on whether a given Tenant account qualifies.
 */
namespace Telerik.BlackDragon.Client.Modules.AuthenticationModule.Services
{
    using Telerik.BlackDragon.Common.Data;

    public interface IAccountEligibilityService
    {
        bool IsAccountEligible(Tenant account);
    }
}
