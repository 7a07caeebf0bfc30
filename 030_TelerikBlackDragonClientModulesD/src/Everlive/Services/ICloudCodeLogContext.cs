/*
 * Declares asynchronous reading of a cloud code log as descriptors, and clearing that log.
 */
namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Services
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Descriptors;

    public interface ICloudCodeLogContext
    {
        Task<IEnumerable<CloudCodeLogDescriptor>> GetCloudCodeLog();

        Task ClearCloudCodeLog();
    }
}
