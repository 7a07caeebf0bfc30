using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Mobile
{
    /// <summary>
    /// Contract for mobile device deployment services.
    /// </summary>
    public interface IDeviceDeploymentService
    {
        /// <summary>
        /// Occurs when the application package is currently being deployed to at least one device.
        /// </summary>
        event EventHandler<ApplicationDeploymentEventArgs> ApplicationDeploying;

        /// <summary>
        /// Occurs when the application package has been successfully deployed to al least one device.
        /// </summary>
        event EventHandler<ApplicationDeploymentEventArgs> ApplicationDeployed;

        /// <summary>
        /// Occurs when the application package cannot be deployed to at least one device.
        /// </summary>
        event EventHandler<ApplicationDeploymentErrorEventArgs> ApplicationDeploymentFailed;
 
        /// <summary>
        /// Deploys the project to multiple target devices..
        /// </summary>
        /// <param name="applicationIdentifier">The application identifier.</param>
        /// <param name="targetFramework">The target framework.</param>
        /// <param name="packageStream">The package stream.</param>
        /// <param name="outerDescriptor">The outer task descriptor.</param>
        /// <param name="targetDevices">The target devices.</param>
        /// <returns>An awaitable operation that yields true if the deployment is successful; false otherwise.</returns>
        Task<bool> DeployProjectAsync(string applicationIdentifier, ProjectFramework targetFramework, Stream packageStream, IInteractiveTaskDescriptor outerDescriptor, IEnumerable<IMobileDevice> targetDevices);
    }
}
