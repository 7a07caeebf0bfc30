using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Modules.PackageManagement.ViewModels;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Mobile.PackageManager
{
    /// <summary>
    /// The NPM tab of the package manager: npm packages of the project selected in Solution Explorer.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class NpmPackagesTabViewModel : NpmPackagesTabViewModelBase
    {
        [Import]
        public ISolutionExplorerSelectionService SelectionService { get; set; }

        protected override IWelmelinProject ProjectNode
        {
            get { return this.SelectionService.CurrentProject<WelmelinProjectNode>(); }
        }
    }
}
