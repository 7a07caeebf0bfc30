/*
 * Fetches the general and Everlive configuration sections from a remote source asynchronously.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Everlive.Configuration;
using Telerik.Ice.Client.Configuration;

namespace Telerik.BlackDragon.Client.Services
{
    public interface IRemoteConfigurationService
    {
        Task<IRemoteGeneralSection> GetGeneralSectionAsync();

        Task<IEverliveSection> GetEverliveSectionAsync();
    }
}
