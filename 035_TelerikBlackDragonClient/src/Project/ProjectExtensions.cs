/*
 * Adds file system entries to a project and builds summary data from it. Adding looks up a
 * document type in the solution's type register: the directory type, or a type chosen by file
 * extension. It then builds a reference under the parent's path, has the project create the item,
 * and passes that item with the entry's contents to the project's own AddChild.
 */
using System.Collections.Generic;
using System.IO;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Project
{
    public static partial class ProjectExtensions
    {
        public static IProjectItem AddChild(this IProject project, IFileSystemEntry file)
        {
            // Adds the entry at the project root by using the project itself as the parent.
            return project.AddChild(file, project);
        }

        public static IProjectItem AddChild(this IProject project, IFileSystemEntry item, IProjectItemContainer parent)
        {
            var documentType = GetDocumentType(project, item);

            // An entry with no registered type, or with a type that cannot be created, is ignored
            // and yields null.
            if (documentType != null && documentType.CanCreate)
            {
                var childItem = CreateProjectItem(parent, item, documentType);
                project.AddChild(childItem, item.Contents);

                return childItem;
            }

            return null;
        }

        private static IDocumentType GetDocumentType(IProject project, IFileSystemEntry item)
        {
            var documentTypeRegister = project.Solution.ServiceProvider.GetService<IDocumentTypeRegister>();

            return item.IsDirectory() ? documentTypeRegister.GetDirectoryDocumentType() : documentTypeRegister.GetDocumentTypeByFileExtension(Path.GetExtension(item.Name));
        }

        private static IProjectItem CreateProjectItem(IProjectItemContainer parent, IFileSystemEntry item, IDocumentType documentType)
        {
            // For example, a parent at src and an entry app.js are joined by Path.Combine with the
            // platform separator. Directories get a directory reference and files a file
            // reference.
            var itemPath = Path.Combine(parent.FileSystemReference.Path, item.Name);

            FileSystemReference fileSystemReference;

            if (item.IsDirectory())
            {
                fileSystemReference = FileSystemReference.CreateDirectory(itemPath);
            }
            else
            {
                fileSystemReference = FileSystemReference.Create(itemPath);
            }

            return parent.GetProject().CreateProjectItem(fileSystemReference, documentType);
        }

        public static ApplicationProjectInfo ToProjectInfo(this IProject project)
        {
            return new ApplicationProjectInfo
            {
                AppId = project.Solution.AppId,
                SolutionName = project.Solution.Name,
                ProjectName = project.Name,
            };
        }

        public static IEnumerable<FileSystemReference> GetCurrentProjectFilesForAllConfigurations(this IProject project)
        {
            // The list includes the null configuration first, so values stored without a
            // configuration are covered too.
            var configurations = ((IMetadataObject)project).Metadata.GetAllConfigurations();
			return GetCurrentProjectFiles(project, configurations);
        }
    }
}
