/*
 * Defines the "Build in Cloud" menu command. Executing it saves unsaved files, creates a new build
 * wizard from the imported export factory, and shows it modally on the main window. A concrete
 * subclass registers it as menu command 294, requiring authentication and an active subscription.
 */
using System.Windows;
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Mobile.Build.Views;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
using Microsoft.VisualStudioTools;
using Microsoft.VisualStudioTools.Project;

namespace Telerik.BlackDragon.Client.Mobile.Build.Commands
{
    public abstract class BuildMenuCommandBase : DeploymentCommandBase
    {
        protected override string DefaultCaption
        {
            get
            {
                return "&Build in Cloud";
            }
        }

        [Import]
        public ExportFactory<BuildWizardDialog> WizardFactory { get; set; }

        protected override void ExecuteCommandForProjectCore(WelmelinProjectNode project)
        {
            Utilities.SaveDirtyFiles();
            // Disposing the lifetime context after ShowDialog returns releases this wizard, so
            // each run builds a fresh one.
            using (var wizardExportLifetimeContext = this.WizardFactory.CreateExport())
            {
                var wizard = wizardExportLifetimeContext.Value;
                DialogService.ShowDialog(wizard, "MainWindow");
            }
        }
    }

    [MenuCommand(294, RequiresAuthentication = true, RequiresActiveSubscription = true, VisibilityBehavior = InteractionItemVisibilityBehavior.Visible)]
    public class BuildMenuCommandOnProject : BuildMenuCommandBase
    { }
}
