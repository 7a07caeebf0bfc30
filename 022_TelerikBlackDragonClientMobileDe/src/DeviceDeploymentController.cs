/*
 * Reports application deployments to devices. Once MEF has set the imported properties, it
 * subscribes to three events of the deployment service. The start of a deployment is recorded in
 * analytics with the device's platform and version. A successful or failed deployment is written
 * as a line to the output writer.
 */
using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Mobile.DeviceManagement
{
    internal class DeviceDeploymentController : IController, IPartImportsSatisfiedNotification
    {
        [Import]
        public IDeviceDeploymentService DeviceDeploymentService { get; set; }

        [Import]
        public IAnalyticsService AnalyticsService { get; set; }

        [Import]
        public IOutputWriter OutputWriter { get; set; }

        /// <summary>
        /// MEF sets imported properties only after the constructor has run, so the handlers are
        /// attached here, when DeviceDeploymentService is known to be set.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.DeviceDeploymentService.ApplicationDeploying += this.OnApplicationDeploying;
            this.DeviceDeploymentService.ApplicationDeployed += this.OnApplicationDeployed;
            this.DeviceDeploymentService.ApplicationDeploymentFailed += this.OnApplicationDeploymentFailed;
        }

        private void OnApplicationDeploying(object sender, ApplicationDeploymentEventArgs eventArgs)
        {
            var device = eventArgs.TargetDevice;
            // Records the feature name with the target device's platform and version as its
            // values. The returned task is not awaited, so the deployment does not wait for it.
            this.AnalyticsService.TrackFeatureUsageAsync("DeployOnDeviceOSVersion", device.Platform, device.Version);
        }

        private void OnApplicationDeployed(object sender, ApplicationDeploymentEventArgs eventArgs)
        {
            var applicationIdentifier = eventArgs.ApplicationIdentifier;
            var device = eventArgs.TargetDevice;

            this.OutputWriter.WriteLine("Successfully deployed application {0} to {1}.", applicationIdentifier, device.DisplayName);
        }

        private void OnApplicationDeploymentFailed(object sender, ApplicationDeploymentErrorEventArgs eventArgs)
        {
            var applicationIdentifier = eventArgs.ApplicationIdentifier;
            var device = eventArgs.TargetDevice;
            var error = eventArgs.DeploymentException;

            // Only the exception's Message is shown, so a failure appears as one line such as
            // "Failed to deploy application X to Device: reason.".
            this.OutputWriter.WriteLine("Failed to deploy application {0} to {1}: {2}.", applicationIdentifier, device.DisplayName, error.Message);
        }
    }
}
