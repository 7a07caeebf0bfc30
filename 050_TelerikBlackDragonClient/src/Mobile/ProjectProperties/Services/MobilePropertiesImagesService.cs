/*
 * Serves image actions for the mobile project property pages. Checking, including and removing an
 * image are passed straight to the imported resource helper. Opening an image goes through
 * whichever project is currently selected in the solution explorer. Both dependencies are filled
 * in by composition import and must be set before any method is called.
 */
namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.Services
{
    using System.ComponentModel.Composition;

    using Telerik.BlackDragon.Client.WelmelinProject;
    using Telerik.BlackDragon.Client.Mobile.ProjectProperties.ViewModels;
    using Telerik.BlackDragon.Client.Mobile.Services;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Common.IO;

    [Export(typeof(IMobilePropertiesImageService))]
    public class MobilePropertiesImagesService : IMobilePropertiesImageService
    {
        [Import]
        public IProjectResourceHelper ProjectResourceHelper { get; set; }

        [Import]
        public ISolutionExplorerSelectionService SelectionService { get; set; }

        /// <summary>
        /// Resolved on every access, so OpenImage acts on the project selected at call time rather
        /// than on any project held by this service.
        /// </summary>
        private WelmelinProjectNode CurrentProject
        {
            get { return this.SelectionService.CurrentProject<WelmelinProjectNode>(); }
        }

        public bool ImageExists(FileSystemReference imageReference)
        {
            return this.ProjectResourceHelper.ExistsInProject(imageReference);
        }

        public void AddImage(IFileContents fileContents, FileSystemReference imageReference)
        {
            this.ProjectResourceHelper.IncludeInProject(fileContents, imageReference);
        }

        public void RemoveImage(FileSystemReference imageReference)
        {
            this.ProjectResourceHelper.RemoveFromProject(imageReference);
        }

        public void OpenImage(FileSystemReference imageReference)
        {
            var project = this.CurrentProject;
            // The reference's Path is used as a path relative to that project.
            var relativePath = imageReference.Path;

            // A missing item is silently skipped: nothing opens and no error is raised.
            if (project.ItemExists(relativePath))
            {
                project.OpenItem(relativePath);
            }
        }
    }
}
