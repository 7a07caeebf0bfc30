/*
 * Interface for asynchronously fetching the set of platform image definitions from an image
 * provider.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data.ImageService;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.Services
{
    public interface IImageProviderService
    {
        Task<IEnumerable<PlatformImageDefinition>> GetPlatformImageDefinitionsAsync();
    }
}
