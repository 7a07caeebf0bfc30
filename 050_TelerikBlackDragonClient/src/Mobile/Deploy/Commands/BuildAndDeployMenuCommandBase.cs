/*
 * Base menu command for build and deploy. It is enabled only when the base checks pass and at
 * least one device is known. Its enabled state is re-evaluated when a device is found or lost or a
 * build-and-deploy completes. Running it saves dirty files and opens the build-and-deploy dialog.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.VisualStudioTools.Project;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Mobile.Core.UI;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Mobile.Deploy.Commands
{
    public abstract partial class BuildAndDeployMenuCommandBase : DeploymentCommandBase
    {
        #region Properties

        [Import]
        public IDeviceService DeviceService { get; set; }

        [Import]
        public IBuildAndDeployService BuildAndDeployService { get; set; }

        protected override string DefaultCaption
        {
            get { return "Build and &Deploy"; }
        }

        #endregion

        public override void OnImportsSatisfied()
        {
            // The base setup runs first, then the device and deploy events are hooked.
            base.OnImportsSatisfied();

            this.DeviceService.DeviceFound += this.OnDevicesChanged;
            this.DeviceService.DeviceLost += this.OnDevicesChanged;

            this.BuildAndDeployService.BuildAndDeployCompleted += this.OnDeployCompleted;
        }

        private void OnDevicesChanged(object sender, EventArgs eventArgs)
        {
            // Device changes only alter the Any() check in CanExecute, so raising
            // CanExecuteChanged is enough.
            this.PostCanExecuteChanged();
        }

        /// <summary>
        /// After a deploy finishes, the UI is told to ask CanExecute again.
        /// </summary>
        private void OnDeployCompleted(object sender, EventArgs eventArgs)
        {
            this.PostCanExecuteChanged();
        }

        #region Command

        public override bool CanExecute()
        {
            // With zero devices the command is disabled even when every base check passes.
            return base.CanExecute() && this.DeviceService.Devices.Any();
        }

        protected override void ExecuteCommandForProjectCore(WelmelinProjectNode projectNode)
        {
            // Editors are saved first, so the files on disk match what the user sees when the
            // dialog opens.
            Utilities.SaveDirtyFiles();
            this.DialogService.ShowDialog<Deploy.Views.BuildAndDeployDialog>();
        }

        #endregion
    }
}
