/*
 * Asynchronously fetches the names of features available for a given account id and service type.
 */
namespace Telerik.BlackDragon.Client.Modules.AuthenticationModule.Services
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface IRemoteFeatureService
    {
        Task<IEnumerable<string>> GetFeatures(string accountId, string serviceType);
    }
}
