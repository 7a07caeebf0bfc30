using System;

namespace Telerik.BlackDragon.Client.Mobile
{
    /// <summary>
    /// Device discover definition.
    /// </summary>
    public interface IDeviceDiscovery
    {
        /// <summary>
        /// Occurs when a device is found.
        /// </summary>
        event EventHandler<EventArgs<IMobileDevice>> DeviceFound;

        /// <summary>
        /// Occurs when device is lost.
        /// </summary>
        event EventHandler<EventArgs<IMobileDevice>> DeviceLost;
    }
}
