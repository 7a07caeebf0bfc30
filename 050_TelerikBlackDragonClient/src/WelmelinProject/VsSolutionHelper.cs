/*
 * Turns a downloaded project archive into an open Visual Studio solution and supplies the default
 * projects folder. The archive stream is saved to a temp file. Then the current solution is
 * closed, a new solution is created at location\projectName, and the project folder is extracted
 * beneath it, optionally renamed, opened and saved. OnImportsSatisfied must run first, because
 * GetProjectsDefaultLocation reads the user settings store it opens; if that read fails, the
 * shared documents folder is returned instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio;
using SharpCompress.Archives;
using SharpCompress.Common;
using Telerik.BlackDragon.Client.Extensions;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.IO;
using Telerik.BlackDragon.Common.Projects;

namespace Telerik.BlackDragon.Client.WelmelinProject
{
    [Export(typeof(IVsSolutionHelper))]
    public class VsSolutionHelper : IVsSolutionHelper, IPartImportsSatisfiedNotification
    {
        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        [Import]
        public IJsonProjectFileFactory JsonProjectFileFactory { get; set; }

        [Import]
        public ISelnoRex SelnoRex { get; set; }

        public void DownloadAppBuilderArchiveAndCreateSolution(Stream archiveStream, string location, string projectName, bool renameProject = true)
        {
            var tempFilePath = System.IO.Path.GetTempFileName();

            // Both streams are disposed here, so the caller's archiveStream is closed after the
            // copy.
            using (var localArchive = this.FileSystemHelper.OpenFileForWriting(tempFilePath))
            using (archiveStream)
            {
                archiveStream.CopyTo(localArchive);
            }

            // The finally removes the temp file whether solution creation succeeds or throws.
            try
            {
                this.CreateSolutionFromAppBuilderArchive(tempFilePath, location, projectName, renameProject);
            }
            finally
            {
                this.FileSystemHelper.Delete(tempFilePath);
            }
        }

        public string GetProjectsDefaultLocation()
        {
            try
            {
                string location;
                // Reads DefaultNewProjectLocation from the root collection of the Visual Studio
                // user settings, then expands environment variables in it, so %USERPROFILE%\source
                // becomes a full profile path.
                ErrorHandler.ThrowOnFailure(this.userSettings.GetString(string.Empty, "DefaultNewProjectLocation", out location));

                location = Environment.ExpandEnvironmentVariables(location);

                return location;
            }
            catch
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
            }
        }

        private void CreateSolutionFromAppBuilderArchive(string archiveLocation, string location, string projectName, bool renameProject)
        {
            var solutionService = this.GetSolutionService();

            // The archive is opened before the current solution is closed, so an archive that
            // cannot be opened throws while the old solution is still open.
            using (var archive = ArchiveFactory.Open(archiveLocation))
            {
                if (solutionService.HasOpenedSolution())
                {
                    solutionService.CloseSolution();
                }

                // Creates location\projectName as the solution folder; the project is then
                // extracted inside it.
                solutionService.CreateSolution(this.FileSystemHelper, location, projectName);

                string projectFilePath = this.ExtractProject(location, projectName, archive, renameProject);
                // Searches the extracted folder and its subfolders for the first .abproject file;
                // that file path is what gets renamed and opened.
                string projectProjectDirectory = Directory.GetFiles(projectFilePath, "*.abproject", SearchOption.AllDirectories).FirstOrDefault();

                if (renameProject)
                {
                    this.RenameProject(projectProjectDirectory, projectName);
                }

                solutionService.OpenProject(projectProjectDirectory);
                solutionService.SaveSolution();
            }
        }

        /// <summary>
        /// Extracts only the entries under the archive folder that holds .abproject, writing them
        /// to location\projectName\folderName. folderName is projectName when renaming, otherwise
        /// the archive folder's own name. Returns that target folder.
        /// </summary>
        private string ExtractProject(string location, string projectName, IArchive archive, bool renameProject)
        {
            var projectEntry = archive.GetFileEntry(".abproject");

            if (projectEntry == null)
            {
                throw new InvalidOperationException("Cannot load project because .abproject is missing.");
            }

            var projectDirectory = Path.GetDirectoryName(projectEntry.GetFilePath());
            var projectFolderName = Path.GetFileName(projectDirectory);

            if (renameProject)
            {
                projectFolderName = projectName;
            }

            var newProjectLocation = Path.Combine(location, projectName, projectFolderName);

            // Rejects a folder name that leaves the solution folder once the path is normalised; a
            // name of .. resolves to location itself and fails the check.
            if (!IsWithinDirectory(newProjectLocation, Path.Combine(location, projectName)))
            {
                throw new InvalidOperationException("Cannot load project because the archive contains an invalid project folder name.");
            }

            foreach (var item in archive.GetFileEntries(projectDirectory))
            {
                var destinationFilePath = item.GetFilePath(projectDirectory, newProjectLocation);
                // Each destination is checked before anything is written to it, so an entry that
                // resolves outside the project folder stops extraction with an error, while
                // earlier entries stay on disk.
                if (!IsWithinDirectory(destinationFilePath, newProjectLocation))
                {
                    throw new InvalidOperationException("Cannot load project because the archive contains an entry outside the project folder.");
                }

                this.FileSystemHelper.EnsureDirectoryExists(Path.GetDirectoryName(destinationFilePath));
                // Existing files at the destination are replaced.
                item.WriteToFile(destinationFilePath, new ExtractionOptions { Overwrite = true });
            }

            return newProjectLocation;
        }

        private static bool IsWithinDirectory(string path, string directory)
        {
            // Appending exactly one separator makes the prefix test match whole folder names: with
            // directory C:\P\App, C:\P\App\a.js passes but C:\P\AppX\a.js does not. Case is
            // ignored.
            var fullDirectory = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(fullDirectory, StringComparison.OrdinalIgnoreCase);
        }

        private void RenameProject(string projectFilePath, string projectName)
        {
            Argument.MustNotBeNullOrEmpty(projectFilePath, "projectFilePath");
            Argument.MustNotBeNullOrEmpty(projectName, "projectName");

            // Loads the project file through the factory, from the folder that contains the
            // .abproject file.
            var projectFile = this.JsonProjectFileFactory.Load(Path.GetDirectoryName(projectFilePath));
            var currentName = projectFile.GetProperty(ProjectNameProperty);

            // Ordinal, case-sensitive comparison; the file is saved only when the name actually
            // changes.
            if (!string.Equals(currentName, projectName))
            {
                projectFile.SetProperty(ProjectNameProperty, projectName);
                projectFile.Save();
            }
        }

        private Microsoft.VisualStudio.Shell.Interop.IVsSolution GetSolutionService()
        {
            return this.SelnoRex.GetService<Microsoft.VisualStudio.Shell.Interop.IVsSolution, Microsoft.VisualStudio.Shell.Interop.SVsSolution>();
        }

        /// <inheritdoc />
        public void OnImportsSatisfied()
        {
            var settingsManager = this.SelnoRex.GetService<Microsoft.VisualStudio.Shell.Interop.IVsSettingsManager, Microsoft.VisualStudio.Shell.Interop.SVsSettingsManager>();
            // Opens a read-only store at user scope and keeps it in userSettings for
            // GetProjectsDefaultLocation.
            ErrorHandler.ThrowOnFailure(settingsManager.GetReadOnlySettingsStore((uint)Microsoft.VisualStudio.Settings.SettingsScope.UserSettings, out this.userSettings));
        }

        private const string ProjectNameProperty = "ProjectName";
        private Microsoft.VisualStudio.Shell.Interop.IVsSettingsStore userSettings;
    }
}
