using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone
{
    /// <summary>
    /// Provides functionality for emulators.
    /// </summary>
    public interface IWP8EmulatorService
    {
        /// <summary>
        /// Launches the given emulator device.
        /// </summary>
        Task LaunchEmulatorAsync(WP8VirtualDeviceModel emulatorDevice);

        /// <summary>
        /// Retrieves the emulators available for use.
        /// </summary>
        /// <returns>A list of available emulators.</returns>
        Task<IEnumerable<WP8VirtualDeviceModel>> GetEmulatorDevicesAsync();
    }
}
