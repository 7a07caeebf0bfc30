/*
 * Adds resource files to, or removes them from, the project currently selected in Solution
 * Explorer. It keeps the file on disk, source control and the project's item list in step. Each
 * method looks up the current project itself. When no project is selected, nothing changes, and
 * ExistsInProject returns false. MEF exports it as IProjectResourceHelper.
 */
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.IO;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.IO;
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.ViewModels
{
    [Export(typeof(IProjectResourceHelper))]
    public class ProjectResourceHelper : IProjectResourceHelper
    {
        [Import]
        public ISolutionExplorerSelectionService SelectionService { get; set; }

        [Import]
        public ILocalStorage LocalStorage { get; set; }

        [Import]
        public ISourceControlService SourceControlService { get; set; }

        public bool ExistsInProject(FileSystemReference resource)
        {
            var currentProject = this.SelectionService.CurrentProject<WelmelinProjectNode>();
            // The result is false both when no project is selected and when no physical node
            // matches the resource's full path.
            return currentProject != null && currentProject.FindPhysicalNodeByFullPath(resource.Path) != null;
        }

        public void IncludeInProject(IFileContents fileContents, FileSystemReference resource)
        {
            var currentProject = this.SelectionService.CurrentProject<WelmelinProjectNode>();
            if (currentProject != null)
            {
                // The path is checked out before anything is written. The contents are then saved
                // to local storage, and only after that is the file added to the project.
                this.SourceControlService.BulkCheckoutSafe(resource.Path);
                this.LocalStorage.Save(resource, fileContents);
                currentProject.AddItem(resource.Path);
            }
        }

        public void RemoveFromProject(FileSystemReference resource)
        {
            var currentProject = this.SelectionService.CurrentProject<WelmelinProjectNode>();
            if (currentProject != null)
            {
                // The same order applies here: check out, delete the file from storage, then
                // remove the project item.
                this.SourceControlService.BulkCheckoutSafe(resource.Path);
                this.LocalStorage.Delete(resource);
                currentProject.RemoveItem(resource.Path);
            }
        }
    }
}
