/*
 * Turns a GitHub repository into a local project. GetProjectName proposes a title-cased name from
 * a repository URL and adjusts it against the target directory through the Visual Studio solution
 * service. DownloadAndOpenAsync fetches the repository as a zip archive through IGithubService,
 * with an optional token read from a file in the user profile. It hands the stream to
 * IVsSolutionHelper, which creates the solution from it and renames the project.
 */
using System;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Github.Api.Core;
using Microsoft.VisualStudio.Shell.Interop;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Modules.VersionControl;
using Telerik.BlackDragon.Client.Modules.VersionControl.Helpers;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.VersionControl
{
    [Export]
    public class GithubHelper
    {
        private const string GithubTokenFileName = ".abgithub";

        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        [Import]
        public IGithubService GithubService { get; set; }

        [Import]
        public IVsSolutionHelper VsSolutionHelper { get; set; }

        [Import]
        public ISelnoRex SelnoRex { get; set; }

        /// <summary>
        /// Returns an empty string when no repository name can be extracted. Otherwise the name is
        /// title-cased for the current culture, for example "camera" becomes "Camera", and it is
        /// passed with the directory to SuggestNameIfExists, whose result is returned.
        /// </summary>
        public string GetProjectName(string repositoryUrl, string projectDirectory)
        {
            string repositoryName;
            bool parsed = RepositoryHelper.TryExtractRepositoryName(repositoryUrl, out repositoryName);
            if (parsed)
            {
                var proposedName = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(repositoryName);
                var solution = this.GetSolutionService();

                return solution.SuggestNameIfExists(proposedName, projectDirectory);
            }

            return string.Empty;
        }

        public async Task DownloadAndOpenAsync(string repositoryFullName, string location, string projectName)
        {
            // The archive stream is disposed once the solution has been created from it, or once
            // creation throws.
            using (var stream = await this.GetArchiveAsync(repositoryFullName))
            {
                this.VsSolutionHelper.DownloadAppBuilderArchiveAndCreateSolution(stream, location, projectName, renameProject: true);
            }
        }

        private Task<Stream> GetArchiveAsync(string repositoryFullName)
        {
            var authToken = GetAuthenticationToken();
            return this.GithubService.GetRepositoryArchive(repositoryFullName, RepositoryArchiveType.Zip, authToken);
        }

        /// <summary>
        /// The file's whole text is used as the token; with no file, null is passed to
        /// GetRepositoryArchive.
        /// </summary>
        private string GetAuthenticationToken()
        {
            var userProfile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            var pathToTokenFile = Path.Combine(userProfile, GithubTokenFileName);
            if (this.FileSystemHelper.FileExists(pathToTokenFile))
            {
                return this.FileSystemHelper.ReadFileAsText(pathToTokenFile);
            }

            return null;
        }

        /// <summary>
        /// Looks up IVsSolution under its SVsSolution service type through SelnoRex.
        /// </summary>
        private IVsSolution GetSolutionService()
        {
            return this.SelnoRex.GetService<IVsSolution, SVsSolution>();
        }
    }
}
