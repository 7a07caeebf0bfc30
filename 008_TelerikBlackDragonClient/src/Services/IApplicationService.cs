using System;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Services
{
    /// <summary>
    /// Allows subscription and management for the application lifetime.
    /// </summary>
    public interface IApplicationService
    {
        /// <summary>
        /// Occurs when the application is starting.
        /// </summary>
        event EventHandler Startup;

        /// <summary>
        /// Occur right when the application is about to exit.
        /// </summary>
        event EventHandler<ApplicationExitingEventArgs> Exiting;

        /// <summary>
        /// Occur right after the application is exited.
        /// </summary>
        event EventHandler<ApplicationExitedEventArgs> Exited;

        /// <summary>
        /// Awaits the application start up procedure to complete.
        /// </summary>
        Task EnsureLoaded();

        /// <summary>
        /// Starts up the application.
        /// </summary>
        void Start();

        /// <summary>
        /// Exits the application.
        /// </summary>
        void Exit();
    }
}
