/*
 * Queues emulator identifiers and builds and runs the app on the matching emulators in one batch.
 * This happens once those emulators are known to the device service and no build-and-deploy run is
 * under way. OnImportsSatisfied wires the device and build events after MEF fills the imports. A
 * found emulator triggers a retry, and a lost one leaves the queue. The deployment context comes
 * from the provider's registration callback, and it must have arrived before a batch runs.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Core.Services;
using Telerik.BlackDragon.Client.Mobile.Deployment;
using Telerik.BlackDragon.Client.Mobile.Extensions;
using Telerik.BlackDragon.Common.Collections;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.Services
{
    [System.ComponentModel.Composition.Export(typeof(IEmulatorDeploymentService))]
    public class EmulatorDeploymentService : IEmulatorDeploymentService, System.ComponentModel.Composition.IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Used as a concurrent set of identifiers, and its values are always null. Adding an
        /// identifier that is already queued changes nothing.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> waitingEmulatedDevices = new ConcurrentDictionary<string, object>();

        private bool isBuildAndDeployInProgress;

        private IDeploymentContext deploymentContext;

        [System.ComponentModel.Composition.Import]
        public IDeviceService DeviceService
        {
            get;
            set;
        }

        [System.ComponentModel.Composition.Import]
        public IBuildAndDeployService BuildAndDeployService
        {
            get;
            set;
        }

        [System.ComponentModel.Composition.Import]
        public IContextProvider<IDeploymentContext> DeploymentContextProvider
        {
            get;
            set;
        }

        public void OnImportsSatisfied()
        {
            DeviceService.DeviceFound += this.OnDeviceFound;
            DeviceService.DeviceLost += this.OnDeviceLost;

            BuildAndDeployService.BuildAndDeployStarted += this.OnBuildAndDeployStarted;
            // Failure clears the flag just as completion does, so a failed run does not block
            // later batches.
            BuildAndDeployService.BuildAndDeployFailed += this.OnBuildAndDeployCompleted;
            BuildAndDeployService.BuildAndDeployCompleted += this.OnBuildAndDeployCompleted;

            // Each newly registered context replaces the previous one.
            this.DeploymentContextProvider.SubscribeForContextRegistered((context) =>
            {
                this.deploymentContext = context;
            });
        }

        public void EnqueueForDeployment(string identifier)
        {
            this.waitingEmulatedDevices.TryAdd(identifier, null);

            // The returned task is not awaited, so the caller does not wait for the build.
            this.BuildAndDeployOnWaitingDevicesAsync();
        }
        
        private void OnBuildAndDeployCompleted(object sender, EventArgs e)
        {
            this.isBuildAndDeployInProgress = false;
        }

        private void OnBuildAndDeployStarted(object sender, EventArgs e)
        {
            this.isBuildAndDeployInProgress = true;
        }

        private void OnDeviceLost(object sender, EventArgs<IMobileDevice> e)
        {
            if (e.Value.IsEmulator)
            {
                // A lost emulator is dropped from the queue and must be enqueued again to be
                // deployed to.
                this.RemoveWaitingDevice(e.Value);
            }
        }

        private void OnDeviceFound(object sender, EventArgs<IMobileDevice> e)
        {
            if (e.Value.IsEmulator)
            {
                // Any emulator that appears triggers a retry, since it may be one of the waiting
                // ones.
                this.BuildAndDeployOnWaitingDevicesAsync();
            }
        }

        private async Task BuildAndDeployOnWaitingDevicesAsync()
        {
            // Requests made while a run is active are dropped, not deferred. Queued devices then
            // wait for the next enqueue or emulator discovery.
            if (this.isBuildAndDeployInProgress)
            {
                return;
            }

            // Only emulators that the device service currently knows are picked. A queued
            // identifier with no such device stays queued.
            var waitingDevices = this.DeviceService.Devices.Where(md => md.IsEmulator && this.waitingEmulatedDevices.ContainsKey(md.Identifier));

            var waitingDevicesList = waitingDevices.ToList();
            if (waitingDevicesList.Count > 0)
            {
                // One build covers the distinct platforms. For example, two Android emulators and
                // one iOS emulator give the platforms Android and iOS.
                var platforms = waitingDevicesList.Select(d => d.Platform).Distinct().ToArray();

                BuildRequestData buildRequest = this.deploymentContext.CreateBuildRequest(platforms);

                await this.BuildAndDeployService.BuildAndRunAsync(waitingDevicesList, platforms, buildRequest);

                // Devices leave the queue only after the await finishes. If BuildAndRunAsync
                // throws, they stay queued.
                waitingDevicesList.ForEach(this.RemoveWaitingDevice);
            }
        }

        private void RemoveWaitingDevice(IMobileDevice device)
        {
            object outValue;
            this.waitingEmulatedDevices.TryRemove(device.Identifier, out outValue);
        }
    }
}
