/*
 * Writes image contents to a file path in the current project. If the path already belongs to a
 * project item, its contents are saved through the file system service. Otherwise the file is
 * added to the current project under its parent directory item, which is created first if the
 * project does not have one yet.
 */
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
    public static class UploadImageHelper
    {
        public static void UploadImage(FileSystemReference fileSystemReference, IFileContents contents, ISolutionService solutionService, IFileSystemService fileSystemService)
        {
            IProjectItem projectItem;
            if (solutionService.TryGetProjectItem(fileSystemReference, out projectItem))
            {
                // Existing item: only its contents are replaced; the project structure is left as
                // is.
                fileSystemService.SaveContentsAsync(fileSystemReference, contents);
            }
            else
            {
                var project = solutionService.CurrentProject();

                // Reference to the directory that should hold the new file.
                FileSystemReference parentDirectory = FileSystemReference.CreateDirectory(fileSystemReference.ParentDirectory);
                IProjectItem parentDirectoryProjectItem;
                if (!solutionService.TryGetProjectItem(parentDirectory, out parentDirectoryProjectItem))
                {
                    // Missing directory is added to the project using its path relative to the
                    // project root.
                    parentDirectoryProjectItem = project.AddChild(new DirectoryInfo(parentDirectory.CreateRelativePath(project.FileSystemReference)));
                }

                // New file is added under the parent directory item, with its path relative to
                // that directory.
                project.AddChild(File.Create(fileSystemReference.CreateRelativePath(parentDirectoryProjectItem.FileSystemReference), contents), parentDirectoryProjectItem);
            }
        }
    }
}
