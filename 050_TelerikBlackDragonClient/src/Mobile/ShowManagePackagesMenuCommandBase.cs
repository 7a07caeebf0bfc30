using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Mobile
{
    /// <summary>
    /// Shared base for the Manage Packages menu commands, which supplies the caption and the
    /// analytics identifier. Running the command for the current project opens the IPackageManager
    /// dialog through the imported dialog service.
    /// </summary>
    public abstract class ShowManagePackagesMenuCommandBase : CurrentProjectMenuCommand
    {
        public const string AnalyticsIdentifier = "ShowManagePackagesDialog";
        
        [Import]
        public IDialogService DialogService { get; set; }

        protected override string DefaultCaption => "Manage Packages";
        
        protected override void ExecuteCommandForProject(WelmelinProjectNode project)
        {
            this.DialogService.ShowDialog<IPackageManager>();
        }
    }
}
