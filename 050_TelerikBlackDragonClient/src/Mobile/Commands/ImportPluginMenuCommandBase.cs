/*
 * Lets the user pick an archive and import it into the current project under Plugins plus the
 * archive's name. Execute starts ImportCustomPluginAsync. That method asks for confirmation if the
 * destination folder already exists, then opens the archive. An archive containing plugin.xml is
 * imported as a plugin; any other archive is imported as a package only after a second
 * confirmation. Both imports run through ExecuteImportTaskSafely, which turns a
 * PathTooLongException into an error message and removes the destination folder item. The three
 * services are filled in by MEF imports before Execute uses them.
 */
namespace Telerik.BlackDragon.Client.Mobile.Commands
{
    using System;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Threading.Tasks;
    using Client.Commands;
    using Client.Extensions;
    using Client.WelmelinProject;
    using Client.Project;
    using Client.Services;
    using Common.IO;
    using PackageManager;
    using Client.Core;
    using Client.Properties;
    using SharpCompress.Archives;

    abstract class ImportPluginMenuCommandBase : WelmelinProjectMenuCommand
    {
        [Import]
        public IFileDialogService FileDialogService { get; set; }

        [Import]
        public IMessageDisplayService MessageDisplayService { get; set; }

        [Import]
        public IPackagesService PackagesService { get; set; }

        public override void Execute()
        {
            // Execute does nothing when the selection has no project of this node type.
            var projectNode = this.SelectionService.CurrentProject<WelmelinProjectNode>();
            if (projectNode != null)
            {
                // The returned task is not awaited, so Execute returns at the first pending await
                // inside the import.
                this.ImportCustomPluginAsync(projectNode);
            }
        }

        private async Task ImportCustomPluginAsync(WelmelinProjectNode projectNode)
        {
            // A null result ends the import with no further prompts.
            var tool = this.BrowseForArchivePackage();
            if (tool != null)
            {
                // Example: choosing "Toast.zip" gives the relative destination "Plugins" +
                // separator + "Toast".
                string name = Path.GetFileNameWithoutExtension(tool.Name);
                string path = Path.Combine("Plugins", name);

                // Overwriting an existing folder needs the user's OK, and Cancel ends the import;
                // a new folder is imported without asking.
                if (ShouldOverwriteExistingFiles(projectNode, path))
                {
                    var result = await this.ShowOverwriteWarningAsync();
                    if (result == MessageBoxResult.OK)
                    {
                        await this.ImportCustomPluginCoreAsync(projectNode, tool.Contents, path);
                    }
                }
                else
                {
                    await this.ImportCustomPluginCoreAsync(projectNode, tool.Contents, path);
                }
            }
        }

        private async Task ImportCustomPluginCoreAsync(WelmelinProjectNode projectNode, IFileContents fileContents, string destinationPath)
        {
            // Because the awaits run inside the using blocks, the stream and archive stay open
            // until the import task completes.
            using (var archiveStream = fileContents.OpenRead())
            using (var archivePackage = ArchiveFactory.Open(archiveStream))
            {
                // The presence of plugin.xml decides between the plugin import and the package
                // import.
                if (archivePackage.HasFileEntry("plugin.xml"))
                {
                    await ExecuteImportTaskSafely(ImportPluginAsync, projectNode, archivePackage, destinationPath);
                }
                else
                {
                    var result = await this.ShowConfigurationWarningAsync();
                    if (result == MessageBoxResult.OK)
                    {
                        await ExecuteImportTaskSafely(ImportPackageAsync, projectNode, archivePackage, destinationPath);
                    }
                }
            }
        }

        /// <summary>
        /// Only PathTooLongException is handled here; any other exception reaches the awaiting
        /// caller.
        /// </summary>
        private async Task ExecuteImportTaskSafely(Func<WelmelinProjectNode, IArchive, string, Task> import, WelmelinProjectNode projectNode, IArchive archivePackage, string destinationRelativePath)
        {
            try
            {
                await import(projectNode, archivePackage, destinationRelativePath);
            }
            catch (PathTooLongException)
            {
                this.MessageDisplayService.ShowErrorMessage(Resources.PluginPathTooLong, Resources.AppBuilder);
                // The trailing separator gives the folder form of the path, the same form
                // ShouldOverwriteExistingFiles passes to ItemExists.
                var destinationPath = Path.Combine(projectNode.ProjectHome, destinationRelativePath + Path.DirectorySeparatorChar);
                projectNode.RemoveItem(destinationPath);
            }
        }

        /// <summary>
        /// These wrappers give each PackagesService call the delegate shape that
        /// ExecuteImportTaskSafely takes.
        /// </summary>
        private Task ImportPluginAsync(WelmelinProjectNode projectNode, IArchive archivePackage, string destinationPath)
        {
            return this.PackagesService.ImportPluginAsync(projectNode, archivePackage, destinationPath);
        }

        private Task ImportPackageAsync(WelmelinProjectNode projectNode, IArchive archivePackage, string destinationPath)
        {
            return this.PackagesService.ImportPackageAsync(projectNode, archivePackage, destinationPath);
        }

        private static bool ShouldOverwriteExistingFiles(WelmelinProjectNode projectNode, string destinationPath)
        {
            // The relative destination is resolved against the project's working directory.
            var parentDir = projectNode.GetWorkingDirectory();
            var destinationDir = Path.Combine(parentDir, destinationPath);
            // Appending the separator makes ItemExists check for the folder entry.
            var destinationFolderPath = destinationDir + Path.DirectorySeparatorChar;

            return projectNode.ItemExists(destinationFolderPath);
        }

        private IFileSystemEntry BrowseForArchivePackage()
        {
            // The filter from PackageImportConstants limits the dialog to archive file types.
            return this.FileDialogService.BrowseForSingleFile(PackageImportConstants.ArchiveFilesFilter);
        }

        private Task<MessageBoxResult> ShowOverwriteWarningAsync()
        {
            // Both prompts use OKCancel, and callers continue only on OK.
            return this.MessageDisplayService.ShowMessage(Resources.PluginOverwriteWarning, Resources.PluginImportCaption, MessageBoxButton.OKCancel, NotificationImage.Warning);
        }

        private Task<MessageBoxResult> ShowConfigurationWarningAsync()
        {
            return this.MessageDisplayService.ShowMessage(Resources.PluginConfigurationWarning, Resources.PluginImportCaption, MessageBoxButton.OKCancel, NotificationImage.Warning);
        }
    }
}
