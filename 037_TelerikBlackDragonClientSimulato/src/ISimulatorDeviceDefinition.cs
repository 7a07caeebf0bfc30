using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Simulator
{
    /// <summary>
    /// Interface for classes that provide simulator device info.
    /// </summary>
    public interface ISimulatorDeviceDefinition
    {
        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        string Identifier { get; }

        /// <summary>
        /// Gets the type of the device.
        /// </summary>
        /// <value>The type of the device.</value>
        DeviceType DeviceType { get; }

        /// <summary>
        /// Gets the device platform.
        /// </summary>
        /// <value>The device platform.</value>
        DevicePlatform DevicePlatform { get; }

        /// <summary>
        /// Gets the device name.
        /// </summary>
        /// <value>The device name.</value>
        string Name { get; }

        /// <summary>
        /// Gets the device model.
        /// </summary>
        /// <value>The device model.</value>
        string Model { get; }

        /// <summary>
        /// Gets the UUID.
        /// </summary>
        /// <value>The UUID.</value>
        string Uuid { get; }

        /// <summary>
        /// Gets the label.
        /// </summary>
        /// <value>The label.</value>
        string Label { get; }

        /// <summary>
        /// Gets the tool tip.
        /// </summary>
        /// <value>The tool tip.</value>
        string ToolTip { get; }

        /// <summary>
        /// Gets the screen size for the device.
        /// </summary>
        /// <value>The screen size.</value>
        SimulatorDeviceSize Size { get; }

        /// <summary>
        /// Gets the OS info for the device.
        /// </summary>
        /// <value>The OS info.</value>
        OSInfo OsInfo { get; }

        /// <summary>
        /// Gets the status bar info for the device.
        /// </summary>
        /// <value>The status bar info.</value>
        StatusBarInfo StatusBar { get; }

        /// <summary>
        /// Gets the supported OS versions info for the device.
        /// </summary>
        /// <value>The supported OS versions.</value>
        System.Collections.Generic.IEnumerable<System.Version> SupportedOsVersions { get; }

        /// <summary>
        /// Gets the frame image.
        /// </summary>
        /// <value>The frame image.</value>
        string FrameImage { get; }

        /// <summary>
        /// Gets the URI of an image representing the simulator.
        /// </summary>
        /// <value>The image URI.</value>
        string ImageUri { get; }
    }
}
