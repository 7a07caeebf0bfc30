using System;
using Telerik.BlackDragon.Common.Collections;

namespace Telerik.BlackDragon.Client.Mobile
{
    /// <summary>
    /// Mobile device service definition.
    /// </summary>
    public interface IDeviceService : IDeviceDiscovery, IDisposable
    {
        /// <summary>
        /// Gets the available devices.
        /// </summary>
        /// <value>The available devices.</value>
        IObservableEnumerable<IMobileDevice> Devices { get; }
    }
}
