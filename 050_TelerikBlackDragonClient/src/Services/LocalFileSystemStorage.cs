/*
 * Supplies local storage paths by rooting them at the folder of the solution that contains the
 * project currently selected in Solution Explorer, and hands file references back with their paths
 * unchanged.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.IO;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Services
{
    public class LocalFileSystemStorage : LocalStorageBase
    {
        [Import]
        public ISolutionExplorerSelectionService SelectionService { get; set; }

        public override string ClientRootPath
        {
            get
            {
                var welmelinProject = this.SelectionService.CurrentProject<WelmelinProjectNode>();
                // GetDirectoryName drops the solution file name, so a solution at
                // C:\src\App\App.sln yields C:\src\App as the root.
                var solutionDirPath = System.IO.Path.GetDirectoryName(welmelinProject.GetSolution().FullName);
                return solutionDirPath;
            }
        }

        public override string GetClientPath(FileSystemReference reference)
        {
            return reference.Path;
        }
    }
}
