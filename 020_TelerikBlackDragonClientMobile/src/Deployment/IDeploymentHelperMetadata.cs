/*
 * Metadata that tags a deployment helper with the device platform it serves.
 */
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.Deployment
{
    public interface IDeploymentHelperMetadata
    {
        DevicePlatform DevicePlatform { get; }
    }
}
