/*
 * Metadata contract that carries a single device platform value.
 */
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile
{
    public interface IDevicePlatformMetadata
    {
        DevicePlatform DevicePlatform { get; }
    }
}
