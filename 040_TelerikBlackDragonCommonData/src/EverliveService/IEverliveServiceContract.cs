/*
 * Contract for getting an authorization header string and the applications of an account, both
 * asynchronous and both marked Pure.
 */
namespace Telerik.BlackDragon.Common.Data.EverliveService
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Common.ServiceModel.Http;

    [Route(@"everlive")]
    public interface IEverliveServiceContract
    {
        [Pure]
        [Route("authorizationHeader")]
        Task<string> GetAuthorizationHeader();


        [Pure]
        [Route("applications")]
        Task<IEnumerable<EverliveApplicationData>> GetEverliveApplications(string accountId);
    }
}
