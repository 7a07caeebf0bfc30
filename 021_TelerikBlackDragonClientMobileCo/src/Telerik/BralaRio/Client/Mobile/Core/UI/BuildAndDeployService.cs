/*
 * Builds the current project in the cloud for the requested platforms, then removes any earlier
 * copy of the app from the target devices and deploys each platform's package to that platform's
 * devices. BuildAndRunAsync is the entry point: it raises a start event, runs the
 * build-then-deploy core and reports the outcome through a completed or failed event. One progress
 * task spans the whole run, and the build shows as a subtask inside it. Collaborators arrive as
 * MEF property imports.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Mobile.Core.UI;
using Telerik.BlackDragon.Client.Mobile.Deployment;
using Telerik.BlackDragon.Client.Mobile.Extensions;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BralaRio.Client.Mobile.Core.UI
{
    /// <summary>
    /// Exported through MEF under its interface, so consumers get the instance from the container
    /// and the imports below are filled in by property injection.
    /// </summary>
    [Export(typeof(IBuildAndDeployService))]
    class BuildAndDeployService : IBuildAndDeployService
    {
        /// <summary>
        /// For a call with at least one platform, Started is raised first and then exactly one of
        /// Completed or Failed.
        /// </summary>
        public event EventHandler BuildAndDeployStarted;
        public event EventHandler BuildAndDeployCompleted;
        public event EventHandler BuildAndDeployFailed;

        #region Imports
        [Import]
        public ILogger Logger { get; set; }

        [Import]
        public IDeviceService DeviceService { get; set; }

        [Import]
        public IAnalyticsService AnalyticsService { get; set; }

        [Import]
        public IProgressMonitor ProgressMonitor { get; set; }

        [Import]
        public IDeviceDeploymentService DeploymentService { get; set; }

        [Import]
        public IContextProvider<IDeploymentContext> DeploymentContextProvider { get; set; }

        /// <summary>
        /// With AllowDefault this may stay null when no build manager is exported, and
        /// AllowRecomposition lets the container replace it later.
        /// </summary>
        [Import(AllowDefault = true, AllowRecomposition = true)]
        public IBuildManager BuildManager { get; set; }
        #endregion

        public async Task BuildAndRunAsync(IEnumerable<IMobileDevice> devices, IEnumerable<DevicePlatform> platforms, BuildRequestData buildRequestData)
        {
            // With no platforms the call returns at once and raises no events at all.
            if (!platforms.Any())
            {
                return;
            }

            try
            {
                this.RaiseBuildAndDeployStarted();

                bool isSuccessful = await BuildAndRunAsyncCore(devices, platforms, buildRequestData).OnDefaultScheduler();

                if (isSuccessful)
                {
                    this.RaiseBuildAndDeployCompleted();
                }
                else
                {
                    this.RaiseBuildAndDeployFailed();
                }
            }
            catch (Exception ex)
            {
                this.Logger.LogException(ex);
                this.RaiseBuildAndDeployFailed();
            }
        }

        private async Task<bool> BuildAndRunAsyncCore(IEnumerable<IMobileDevice> targetDevices, IEnumerable<DevicePlatform> platforms, BuildRequestData buildRequestData)
        {
            // Starts as null so the finally block disposes the progress task only if BeginTask
            // actually returned one.
            IInteractiveTaskDescriptor buildAndDeployProgressDescriptor = null;
            try
            {
                buildAndDeployProgressDescriptor = this.ProgressMonitor.BeginTask("Build And Deploy ");
                var platformPackages = await this.GetBinaryPackages(buildRequestData, buildAndDeployProgressDescriptor, platforms);
                // A build that yields no packages counts as a failure, and the devices are then
                // left untouched.
                if (platformPackages.Any())
                {
                    bool result = await this.DeployOnPlatforms(platformPackages, buildAndDeployProgressDescriptor, targetDevices);
                    return result;
                }

                return false;
            }
            finally
            {
                if (buildAndDeployProgressDescriptor != null)
                {
                    buildAndDeployProgressDescriptor.Dispose();
                }
            }
        }

        private async Task<bool> DeployOnPlatforms(IDictionary<DevicePlatform, IFileContents> platformPackages, IInteractiveTaskDescriptor buildAndDeployProgressDescriptor, IEnumerable<IMobileDevice> targetDevices)
        {
            // Only target devices that DeviceService currently lists are cleared, matched by the
            // devices' own equality.
            var devices = this.DeviceService.Devices.Intersect(targetDevices);
             
            // Every uninstall finishes before any deployment starts.
            await this.ClearApplicationOnDevices(devices);

            // Select is lazy, so each per-platform deployment starts when WhenAll enumerates it,
            // and the platforms deploy concurrently.
            var deployTasks = platformPackages.Select(package => this.DeployOnPlatform(buildAndDeployProgressDescriptor, targetDevices, package.Key, package.Value));

            bool[] results = await Task.WhenAll(deployTasks);

            // The run succeeds only if every platform succeeded, so results of true and false give
            // false.
            return results.All(isSuccessful => isSuccessful);
        }

        private async Task<bool> DeployOnPlatform(IInteractiveTaskDescriptor buildAndDeployProgressDescriptor, IEnumerable<IMobileDevice> targetDevices, DevicePlatform platform, IFileContents packageContent)
        {
            this.AnalyticsService.TrackFeatureUsageAsync("BuildAndDeploy", platform.ToString());
            // The package stream stays open until the deployment has been awaited and is disposed
            // afterwards.
            using (var packageStream = packageContent.OpenRead())
            {
                string applicationIdentifier = this.DeploymentContextProvider.Context.GetApplicationIdentifier(platform);

                IProjectMetadata metadata = this.DeploymentContextProvider.Context.ProjectMetadata;
                ProjectFramework framework = metadata.GetFramework();
                // Narrows the devices to this platform, so an iOS package is sent only to iOS
                // devices.
                var devices = targetDevices.Where(d => d.Platform == platform);
                bool deploymentResult = await this.DeploymentService.DeployProjectAsync(applicationIdentifier, framework, packageStream, buildAndDeployProgressDescriptor, devices).OnDefaultScheduler();
                return deploymentResult;
            }
        }

        private async Task ClearApplicationOnDevices(IEnumerable<IMobileDevice> targetDevices)
        {
            // The install checks run concurrently, but the uninstalls below run one after another.
            var appsOnDevices = await Task.WhenAll(targetDevices.Select(this.GetApplicationOnDeviceIfInstalled));

            // Item1 is the installed flag, Item2 the device and Item3 the platform's application
            // identifier.
            var devicesWithApp = appsOnDevices.Where(d => d.Item1);
            foreach (var deviceAndAppId in devicesWithApp) 
            {
                await deviceAndAppId.Item2.UninstallApplicationAsync(deviceAndAppId.Item3);
            }
        }

        private async Task<Tuple<bool, IMobileDevice, string>> GetApplicationOnDeviceIfInstalled(IMobileDevice device) 
        {
            string applicationIdentifier = this.DeploymentContextProvider.Context.GetApplicationIdentifier(device.Platform);
            bool isAppInstalled = await device.ContainsApplication(applicationIdentifier);

            return Tuple.Create(isAppInstalled, device, applicationIdentifier);
        }

        private async Task<IDictionary<DevicePlatform, IFileContents>> GetBinaryPackages(BuildRequestData buildRequestData, IInteractiveTaskDescriptor buildAndDeployProgressDescriptor, IEnumerable<DevicePlatform> platforms)
        {
            // The build subtask closes once the build and download have finished and the
            // dictionary has been built.
            using (var buildProgressDescriptor = buildAndDeployProgressDescriptor.BeginSubtask("Building in AppBuilder cloud"))
            {
                var summary = await this.BuildManager.BuildCurrentProjectAndDownloadApplication(buildRequestData, platforms.ToArray()).OnDefaultScheduler();
                // Maps each platform in the build summary to its downloaded local package, so a
                // platform missing from the summary gets no deployment.
                return summary.BuildResultByPlatform.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.LocalPackageContents);
            }
        }

        private void RaiseBuildAndDeployStarted()
        {
            // Copying the delegate to a local first means a subscriber leaving between the null
            // check and the call cannot cause a null invocation.
            var handler = this.BuildAndDeployStarted;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void RaiseBuildAndDeployCompleted()
        {
            var handler = this.BuildAndDeployCompleted;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void RaiseBuildAndDeployFailed()
        {
            var handler = this.BuildAndDeployFailed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
