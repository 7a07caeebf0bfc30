/*
 * Checks whether a file system resource is in a project, and adds or removes it; adding also takes
 * the file's contents.
 */
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.ViewModels
{
    public interface IProjectResourceHelper
    {
        bool ExistsInProject(FileSystemReference resource);
        void IncludeInProject(IFileContents fileContents, FileSystemReference resource);
        void RemoveFromProject(FileSystemReference resource);
    }
}
