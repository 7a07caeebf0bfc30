using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile.WebInspector;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile
{
    /// <summary>
    /// Mobile device contract.
    /// </summary>
    public interface IMobileDevice : IDevice, IWebInspectorCapable, IDisposable
    {
        /// <summary>
        /// Gets a value indicating whether this instance is emulator.
        /// </summary>
        /// <value><c>true</c> if this instance is emulator; otherwise, <c>false</c>.</value>
        bool IsEmulator { get; }

        /// <summary>
        /// Gets the vendor.
        /// </summary>
        /// <value>The vendor.</value>
        string Vendor { get; }

        /// <summary>
        /// Gets the model.
        /// </summary>
        /// <value>The model.</value>
        string Model { get; }

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <value>The version.</value>
        Version Version { get; }

        /// <summary>
        /// Gets the platform.
        /// </summary>
        /// <value>The platform.</value>
        DevicePlatform Platform { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is tablet.
        /// </summary>
        /// <value><c>true</c> if this instance is tablet; otherwise, <c>false</c>.</value>
        bool IsTablet { get; }

        /// <summary>
        /// Whether live sync for Ion applications is possible over USB on this device.
        /// </summary>
        bool SupportsIonUsbLiveSync { get; }

        /// <summary>
        /// Source of log messages from the device.
        /// </summary>
        ILogReceiver LogReceiver { get; }

        /// <summary>
        /// Raised when the set of installed applications changes; re-query identifiers afterwards.
        /// </summary>
        event EventHandler ApplicationsChanged;

        /// <summary>
        /// Paired devices are reported as IDevice, not IMobileDevice.
        /// </summary>
        event EventHandler<EventArgs<IDevice>> PairedDeviceFound;

        event EventHandler<EventArgs<IDevice>> PairedDeviceLost;

        Task<IEnumerable<string>> GetInstalledApplicationIdentifiersAsync();

        /// <summary>
        /// Ion checks take the target framework, because the Ion application differs per framework.
        /// </summary>
        Task<bool> IsIonApplicationInstalledAsync(ProjectFramework targetFramework);

        Task<IIonApplication> GetIonApplicationAsync(ProjectFramework targetFramework);

        Task<bool> IsApplicationInstalledAsync(string applicationIdentifier);

        /// <summary>
        /// The framework is needed as well as the identifier to build the application object.
        /// </summary>
        Task<IMobileApplication> GetApplicationAsync(string applicationIdentifier, ProjectFramework targetFramework);

        /// <summary>
        /// Deploys the specified package.
        /// </summary>
        /// <param name="package">The package file.</param>
        /// <param name="progress">The progress.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>An awaitable task</returns>
        Task DeployPackageAsync(FileInfo package, IProgress<Percentage> progress, CancellationToken cancellationToken);

        /// <summary>
        /// Uninstalls the application.
        /// </summary>
        /// <param name="applicationIdentifier">The application identifier.</param>
        Task UninstallApplicationAsync(string applicationIdentifier);
    }
}
