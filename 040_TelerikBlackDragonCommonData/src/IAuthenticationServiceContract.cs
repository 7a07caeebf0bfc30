/*
 * Declares authentication endpoints, all allowed for expired tenants, none carrying the
 * solution-space header. Tenants are listed by GET and switched by PATCH on "tenants", the switch
 * returning an IUser. Login and Logout have no route and differ by POST versus the custom LOGOUT
 * method.
 */
using Telerik.BlackDragon.Common.ServiceModel.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;

namespace Telerik.BlackDragon.Common.Data
{
    [AllowExpiredTenantAccess]
    [Route("authentication")]
    public interface IAuthenticationServiceContract
    {
        [System.Obsolete("Here for legacy reasons.")]
        [HttpMethod("POST")]
        Task<IUser> Login([FromBody]string simpleWebToken);

        [Route("currentUser")]
        Task<IUser> GetLoggedInUser();

        [Route("tenants")]
        [HttpMethod("GET")]
        Task<IEnumerable<Tenant>> GetTenants();

        [Route("tenants")]
        [HttpMethod("PATCH")]
        Task<IUser> SetActiveTenant(string tenantId);

        [HttpMethod("POST")]
        [Route("eula")]
        Task AgreeToEula();

        [HttpMethod("LOGOUT")]
        void Logout();
    }
}
