/*
 * Menu command that opens the native emulator dialog for the current project. On each run it
 * builds a DeploymentContext from the project and the live sync service and stores it in the
 * shared deployment context provider. It then creates a new dialog and shows it. Any part that
 * reads the provider afterward gets the context for this project.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Mobile.Deployment;
using Telerik.BlackDragon.Client.Mobile.Services;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Mobile.NativeEmulatorsWizard.Commands
{
    [MenuCommand(324,
        RequiresAuthentication = true, RequiresActiveSubscription = true)]
    [ProjectType(new[] { "070bcb52-5a75-4f8c-a973-144af0eafcc9", "f0a65104-d4f4-4012-b799-f612d75820f6" })]
    public class RunInNativeEmulatorCommand : CurrentProjectMenuCommand
    {
        [Import]
        public IDialogService DialogService
        {
            get;
            set;
        }

        [Import]
        public ExportFactory<RunInNativeEmulatorDialog> RunInNativeEmulatorDialog
        {
            get;
            set;
        }

        [Import]
        public ILiveSyncService LiveSyncService
        {
            get;
            set;
        }

        [Import]
        public IContextProvider<IDeploymentContext> DeploymentContextProvider
        {
            get;
            set;
        }

        protected override string DefaultCaption
        {
            get { return "Run &Native Emulator"; }
        }

        protected override void ExecuteCommandForProject(WelmelinProjectNode project)
        {
            var context = new DeploymentContext(project, this.LiveSyncService);
            // The context is stored before the dialog is created. Any part that reads the provider
            // while the dialog is being built therefore sees this project, not the previous one.
            this.DeploymentContextProvider.Context = context;

            // The export factory yields a new dialog each call, so each run starts with fresh
            // dialog state.
            var dialog = this.RunInNativeEmulatorDialog.CreateExport().Value;
            // Not awaited: the method returns once the dialog is requested.
            this.DialogService.ShowDialogAsync(dialog);
        }
    }
}
