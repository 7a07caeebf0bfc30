/*
 * Shows the package list for one project folder and installs packages into it. InstallPackageAsync
 * passes the package's download address to the imported packages service, which fetches the
 * archive and unpacks it into the "kendo" folder of the project selected in Solution Explorer.
 * GetCurrentPackageAsync reads the installed version from the same folder name under that project.
 * NonShared creation gives every import its own instance.
 */
using System.ComponentModel.Composition;
using System.IO;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Modules.PackageManagement.ViewModels;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Data.KendoService;

namespace Telerik.BlackDragon.Client.Mobile.PackageManager
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class KendoPackagesTabViewModel : KendoPackagesTabViewModelBase
    {
        private const string KendoFolderName = "kendo";

        [Import]
        public IPackagesService PackagesService { get; set; }
        [Import]
        public ISolutionExplorerSelectionService SelectionService { get; set; }

        /// <summary>
        /// The DownloadUrl string becomes a System.Uri, which throws UriFormatException if it is
        /// malformed. Because a string is passed, the archive lands in a folder relative to the
        /// project's working directory.
        /// </summary>
        protected override Task InstallPackageAsync(KendoPackageViewModel package)
        {
            var project = SelectionService.CurrentProject<WelmelinProjectNode>();
            var downloadUrl = new System.Uri(package.DownloadUrl);
            return PackagesService.ImportRemotePackageAsync(project, downloadUrl, KendoFolderName);
        }

        /// <summary>
        /// The version lookup runs synchronously on the caller's thread, and its result is then
        /// wrapped in a task to fit the asynchronous override.
        /// </summary>
        protected override Task<KendoPackageData> GetCurrentPackageAsync()
        {
            var project = SelectionService.CurrentProject<WelmelinProjectNode>();
            var kendoTargetPath = Path.Combine(project.ProjectFolder, KendoFolderName);
            var result = KendoPackageVersionHelper.GetCurrentVersion(kendoTargetPath);

            return TaskCompletionSource.New(result);
        }
    }
}
