using System;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.IO;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Mobile
{
    /// <summary>
    /// An interface for a runnable mobile application.
    /// </summary>
    public interface IMobileApplication : IEquatable<IMobileApplication>
    {
        /// <summary>
        /// Gets the identifier of the application.
        /// </summary>
        /// <value>The identifier of the application.</value>
        string Identifier { get; }

        /// <summary>
        /// Gets the device on which the application is installed.
        /// </summary>
        /// <value>The device on which the application is installed.</value>
        IDevice Device { get; }

        /// <summary>
        /// Gets the target framework in which the application is developed.
        /// </summary>
        /// <value>The target framework in which the application is developed.</value>
        ProjectFramework Framework { get; }

        /// <summary>
        /// Gets the live synchronization settings of the application.
        /// </summary>
        Task<ILiveSyncSettings> GetLiveSyncSettingsAsync();

        /// <summary>
        /// The storage is built from both the live sync context and the settings from
        /// GetLiveSyncSettingsAsync.
        /// </summary>
        Task<IRemoteStorage> GetStorageAsync(ILiveSyncContext liveSyncContext, ILiveSyncSettings liveSyncSettings);

        /// <summary>
        /// Starts the application asynchrnously.
        /// </summary>
        Task StartApplicationAsync();
    }
}
