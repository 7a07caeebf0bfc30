/*
 * Creates a "Bower/npm" output pane once imports are satisfied and writes each line of npm output
 * into it.
 */
namespace Telerik.BlackDragon.Client.Mobile.Controllers {
    using System;
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Services;
    using PackageManager;

    class NpmInstallerLoggingController : IController, IPartImportsSatisfiedNotification {
        /// <summary>
        /// This fixed pane identifier is passed unchanged to the output service as the pane's id.
        /// </summary>
        private static readonly Guid vsWebPackageManagementOutputPaneGuid = new Guid("C7E31C31-1451-4E05-B6BE-D11B6829E8BB");

        [Import]
        public IOutputService OutputService { get; set; }

        [Import]
        public INpmInstallerService NpmInstaller { get; set; }

        private IOutputWriter outputWriter;

        public void OnImportsSatisfied() {
            VisualStudioOutputInfo outputInfo = new VisualStudioOutputInfo
            {
                Name = "Bower/npm",
                Title = "Bower/npm",
                PaneGuid = vsWebPackageManagementOutputPaneGuid
            };
            // The writer is created before the event is hooked, so the handler never sees it
            // unset.
            this.outputWriter = this.OutputService.AddOutput(outputInfo);
            this.NpmInstaller.NpmOutputReceived += OnNpmOutputReceived;
        }

        private void OnNpmOutputReceived(object sender, EventArgs<string> e) {
            // Each event writes exactly one line.
            this.outputWriter.WriteLine(e.Value);
        }
    }
}
