/*
 * Copies an application package stream to a temporary file, then deploys that file to a set of
 * mobile devices concurrently and starts the application on each. Outcomes are reported per device
 * through three events. The public method writes the file under its own progress subtask and
 * starts one deployment task per device. It waits for all of them and deletes the file afterwards.
 * Each device task raises the deploying event first, then either the deployed or the failed event.
 */
namespace Telerik.BlackDragon.Client.Mobile.DeviceManagement
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Client.Project;

    [Export(typeof(IDeviceDeploymentService))]
    public class DeviceDeploymentService : IDeviceDeploymentService
    {
        public event EventHandler<ApplicationDeploymentEventArgs> ApplicationDeploying;

        public event EventHandler<ApplicationDeploymentEventArgs> ApplicationDeployed;

        public event EventHandler<ApplicationDeploymentErrorEventArgs> ApplicationDeploymentFailed;

        /// <summary>
        /// Returns true only if every device succeeded; with no target devices, All over the empty
        /// result array yields true.
        /// </summary>
        public async Task<bool> DeployProjectAsync(string applicationIdentifier, ProjectFramework targetFramework, Stream packageStream, IInteractiveTaskDescriptor masterProgress, IEnumerable<IMobileDevice> targetDevices)
        {
            FileInfo file;
            // The save subtask is disposed before any device deployment begins, so the file is
            // complete before it is shared by all device tasks.
            using (var projectSaveMonitor = masterProgress.BeginSubtask("Saving to temp file"))
            {
                file = await this.SaveToTempFileAsync(packageStream, projectSaveMonitor.AsIProgress()).OnDefaultScheduler();
            }

            try
            {
                // ToArray creates every device task at once, so the deployments run concurrently
                // and all read the same temporary file.
                var tasks = targetDevices.Select(device => this.DeployOnDeviceAsync(file, device, applicationIdentifier, targetFramework, masterProgress)).ToArray();

                bool[] result = await Task.WhenAll(tasks).OnDefaultScheduler();

                return result.All(isSuccessful => isSuccessful);
            }
            finally
            {
                // Runs after all device tasks finish, or if awaiting them throws, so the temporary
                // file is removed in both cases.
                file.Delete();
            }
        }

        private async Task<bool> DeployOnDeviceAsync(FileInfo installationPackage, IMobileDevice device, string applicationIdentifier, ProjectFramework targetFramework, IInteractiveTaskDescriptor masterProgress)
        {
            this.RaiseApplicationDeploying(applicationIdentifier, device);

            using (var subtask = masterProgress.BeginSubtask("Deploying on " + device.DisplayName))
            { 
                // Any exception from deploying, looking up or starting the application is caught
                // here. It is reported through the failure event and turns into false, so one
                // failing device does not stop the others.
                try
                {
                    await device.DeployPackageAsync(installationPackage, subtask.AsIProgress(), CancellationToken.None).OnDefaultScheduler();

                    var application = await device.GetApplicationAsync(applicationIdentifier, targetFramework).OnDefaultScheduler();
                    await application.StartApplicationAsync();

                    this.RaiseApplicationDeployed(applicationIdentifier, device);

                    return true;
                }
                catch (Exception exception)
                {
                    this.RaiseApplicationDeploymentFailed(applicationIdentifier, device, exception);
                }

                return false;
            }
        }

        private async Task<FileInfo> SaveToTempFileAsync(Stream stream, IProgress<Percentage> progress)
        {
            // GetTempFileName already creates an empty file; FileMode.Create below truncates and
            // reuses it.
            string filePath = Path.GetTempFileName();
            // Reading Length requires a stream that can report its length; otherwise it throws
            // before the file is written.
            var totalLengthProgress = progress.Adapt(stream.Length);
            using (FileStream fileStream = File.Open(filePath, FileMode.Create, FileAccess.Write))
            {
                await stream.CopyToAsync(fileStream, totalLengthProgress, CancellationToken.None).OnDefaultScheduler();
            }

            return new FileInfo(filePath);
        }

        private void RaiseApplicationDeploying(string applicationIdentifier, IMobileDevice device)
        {
            // Copying the delegate to a local keeps a handler removed after the null check from
            // causing a null invocation; the other raise methods follow the same pattern.
            var handler = this.ApplicationDeploying;
            if (handler != null)
            {
                var args = new ApplicationDeploymentEventArgs(applicationIdentifier, device);

                handler(this, args);
            }
        }

        private void RaiseApplicationDeployed(string applicationIdentifier, IMobileDevice device)
        {
            var handler = this.ApplicationDeployed;
            if (handler != null)
            {
                var args = new ApplicationDeploymentEventArgs(applicationIdentifier, device);

                handler(this, args);
            }
        }

        private void RaiseApplicationDeploymentFailed(string applicationIdentifier, IMobileDevice device, Exception exception)
        {
            var handler = this.ApplicationDeploymentFailed;
            if (handler != null)
            {
                var args = new ApplicationDeploymentErrorEventArgs(applicationIdentifier, device, exception);

                handler(this, args);
            }
        }
    }
}
