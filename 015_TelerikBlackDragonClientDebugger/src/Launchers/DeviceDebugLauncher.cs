/*
 * Starts debugging of the active project's app running on one mobile device, with its services
 * supplied through MEF imports. Launch reads the active project and configuration and starts
 * LaunchAsync without waiting, handing the task to LogExceptions with the logger. LaunchAsync
 * turns debugging off while GetDebuggableAsync looks for the app's web inspector view on the
 * device. It then either launches the debugger for the project or shows an error naming the
 * configuration. The view that was found is kept in Debuggable.
 */
using Microsoft.VisualStudioTools.Project;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Telerik.BlackDragon.Client.DebuggerEngine.Properties;
using Telerik.BlackDragon.Client.DebuggerEngine.Services;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Mobile.WebInspector;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.SelnoRex.DebugTarget;

namespace Telerik.BlackDragon.Client.DebuggerEngine.Launchers
{
    internal class DeviceDebugLauncher : DebugLauncher, IDeviceLauncher, IDebugLauncher
    {
        [Import]
        public IDebugEngineService DebugService { get; set; }

        [Import]
        public IDebuggerStatusService StatusService { get; set; }

        [Import]
        public ISolutionExplorerSelectionService SolutionService { get; set; }

        [Import]
        public IProjectConfigurationService ConfigurationService { get; set; }

        [Import]
        public IMessageDisplayService MessageService { get; set; }

        [Import]
        public IProgressMonitor ProgressMonitor { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        public IMobileDevice Device { get; private set; }

        public IRemoteDebuggable Debuggable { get; private set; }

        public DeviceDebugLauncher(System.ComponentModel.Design.CommandID commandId, IMobileDevice device)
        {
            this.CommandId = commandId;
            this.Device = device;
            this.Label = device.DisplayName;
        }

        public override void Launch(bool isDebug)
        {
            var project = this.SolutionService.ActiveProject<ProjectNode>();
            var configuration = this.ConfigurationService.ActiveConfiguration;

            // The task is not awaited, so Launch returns at once; the task is handed to
            // LogExceptions together with the logger.
            this.LaunchAsync(project, configuration).LogExceptions(this.Logger);
        }

        private async System.Threading.Tasks.Task LaunchAsync(ProjectNode project, string configuration)
        {
            using (var monitor = this.ProgressMonitor.BeginTask(Resources.DebugProgressMessage))
            {
                // Debugging is disabled during the lookup and re-enabled in finally, so a failed
                // lookup cannot leave it turned off.
                this.StatusService.DisableDebugging();
                try
                {
                    // Debuggable is overwritten on every launch, and it is set to null when no
                    // view was found.
                    this.Debuggable = await this.GetDebuggableAsync(project, configuration);
                }
                finally
                {
                    this.StatusService.EnableDebugging();
                }

                if (this.Debuggable != null)
                {
                    this.DebugService.LaunchDebugger(project);
                }
                else
                {
                    string caption = Resources.DebugErrorCaption;
                    string messageFormat = Resources.DebugErrorMessage;
                    // The active configuration is passed as the format argument of the error
                    // message.
                    string message = string.Format(messageFormat, configuration);
                    await this.MessageService.ShowErrorMessage(message, caption);
                }
            }
        }

        /// <summary>
        /// Resolves the app's debuggable view through a chain of checks and returns null at the
        /// first check that fails. The app must be found on the device, its live sync configuration
        /// must match, and it must be connected to the device's web inspector.
        /// </summary>
        private async System.Threading.Tasks.Task<IRemoteDebuggable> GetDebuggableAsync(ProjectNode project, string configuration)
        {
            IProjectMetadata projectMetadata = ((IMetadataObject)project).Metadata;

            var platform = this.Device.Platform;
            var framework = projectMetadata.GetFramework();
            // The identifier depends on both the device platform and the configuration.
            string applicationIdentifier = projectMetadata.GetApplicationIdentifier(platform, configuration);

            var mobileApplication = await this.Device.GetApplicationAsync(applicationIdentifier, framework)
                .OnDefaultScheduler();

            if (mobileApplication != null)
            {
                var liveSyncSettings = await mobileApplication.GetLiveSyncSettingsAsync()
                    .OnDefaultScheduler();

                // An app synced with a different configuration, for example Release while Debug is
                // active, is treated as not found; the comparison ignores case.
                if (liveSyncSettings.Configuration.EqualsOrdinalIgnoreCase(configuration))
                {
                    // This is an explicit cast, so a device that does not implement
                    // IWebInspectorCapable throws InvalidCastException here rather than yielding
                    // null.
                    var webInspectorCapable = (IWebInspectorCapable)this.Device;
                    var connectedApplications = webInspectorCapable.WebInspector.ConnectedApplications;

                    var connectedApplication = connectedApplications
                        .FirstOrDefault(application => application.ApplicationIdentifier.EqualsOrdinalIgnoreCase(applicationIdentifier));

                    if (connectedApplication != null)
                    {
                        // Only the first view of the connected app is used, and an app with no
                        // views yields null.
                        var remoteDebuggable = connectedApplication.Views.FirstOrDefault();
                        return remoteDebuggable;
                    }
                }
            }

            return null;
        }
    }
}
