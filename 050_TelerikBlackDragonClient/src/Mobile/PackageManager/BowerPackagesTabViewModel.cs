using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Modules.PackageManagement.ViewModels;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.PackageManagerService;

namespace Telerik.BlackDragon.Client.Mobile.PackageManager
{
    /// <summary>
    /// The Bower tab of a Cordova project: packages are installed with the local bower tool into the project
    /// selected in Solution Explorer, and the installed ones are read from its components folder.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class BowerPackagesTabViewModel : BowerPackagesTabViewModelBase
    {
        [Import]
        public ISolutionExplorerSelectionService SelectionService { get; set; }

        [Import]
        public IBowerLocalService BowerLocalService { get; set; }

        private WelmelinProjectNode Project
        {
            get { return this.SelectionService.CurrentProject<WelmelinProjectNode>(); }
        }

        protected override Task<IEnumerable<PackageData>> GetInstalledPackagesAsync()
        {
            var projectFolder = this.Project.ProjectFolder;
            return Task.Run(() => BowerPackagesHelper.GetInstalledPackages(projectFolder));
        }

        /// <summary>
        /// Without the tools bower needs, the user is told why and nothing is installed.
        /// </summary>
        protected override async Task<bool> CanInstallPackageAsync()
        {
            var prerequisites = await this.BowerLocalService.ValidatePrerequisitesAsync();
            if (prerequisites.Type == ValidationResultType.Success)
            {
                return true;
            }

            await this.MessageDisplayService.ShowMessage(prerequisites, "Install Bower Package");
            return false;
        }

        protected override Task InstallPackageAsync(BowerPackageViewModel package)
        {
            return this.BowerLocalService.InstallAsync(package.PackageData, this.Project);
        }
    }
}
