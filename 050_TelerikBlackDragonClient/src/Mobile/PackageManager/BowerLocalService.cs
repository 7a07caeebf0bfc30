using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile.Services;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.PackageManagerService;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Mobile.PackageManager
{
    /// <summary>
    /// Installs Bower packages into a project on this machine: the bower tool of the node tools runs under node in
    /// the project's folder, and the files it puts into the package's components folder join the project.
    /// </summary>
    [Export(typeof(IBowerLocalService))]
    public class BowerLocalService : IBowerLocalService
    {
        private const int InstallTimeoutMilliseconds = 10 * 60 * 1000;

        [Import]
        public INodeToolsBootstrapper NodeToolsBootstrapper { get; set; }

        [Import]
        public IProcessService ProcessService { get; set; }

        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        /// <summary>
        /// Bower needs node and the bower tool; an error names the first one missing.
        /// </summary>
        public Task<ValidationResultInfo> ValidatePrerequisitesAsync()
        {
            return Task.Run(() =>
            {
                var missingTool = new[] { NodeTool.Node, NodeTool.Bower }
                    .Select(this.NodeToolsBootstrapper.GetToolPath)
                    .FirstOrDefault(path => !this.FileSystemHelper.FileExists(path));

                return missingTool == null
                    ? ValidationResultInfo.Success
                    : ValidationResultInfo.CreateError(string.Format("Bower packages cannot be installed: {0} was not found.", missingTool));
            });
        }

        /// <summary>
        /// Runs "bower install &lt;name&gt; --save"; a failed run throws a BowerException with the tool's errors and
        /// output, and leaves the project as it was.
        /// </summary>
        public async Task InstallAsync(BowerPackageData package, WelmelinProjectNode projectNode)
        {
            var projectFolder = projectNode.ProjectFolder;
            var packageFolder = Path.Combine(projectFolder, BowerPackagesHelper.GetBowerComponentsDirectoryName(projectFolder), package.Name);
            var existingFiles = this.ListFiles(packageFolder);

            await Task.Run(() => this.RunBower(projectFolder, "install " + package.Name + " --save --config.interactive=false"));

            // Back on the caller's context: the project is changed where the caller changes it.
            projectNode.AddDirectory(packageFolder);
            foreach (var file in this.ListFiles(packageFolder).Except(existingFiles))
            {
                projectNode.AddItem(file);
            }
        }

        private string[] ListFiles(string folder)
        {
            return this.FileSystemHelper.DirectoryExists(folder) ? this.FileSystemHelper.EnumerateAllFiles(folder).ToArray() : new string[0];
        }

        private void RunBower(string workingDirectory, string bowerArguments)
        {
            var output = new StringBuilder();
            var errors = new StringBuilder();
            var arguments = string.Format("\"{0}\" {1}", this.NodeToolsBootstrapper.GetToolPath(NodeTool.Bower), bowerArguments);
            var startInfo = ProcessHelper.CreateProcessStartInfo(this.NodeToolsBootstrapper.GetToolPath(NodeTool.Node), arguments);
            startInfo.WorkingDirectory = workingDirectory;

            var exitCode = this.ProcessService.RunProcess(
                startInfo,
                InstallTimeoutMilliseconds,
                (sender, e) => output.AppendLine(e.Data),
                (sender, e) => errors.AppendLine(e.Data));

            if (exitCode != 0)
            {
                throw new BowerException(errors.ToString(), output.ToString());
            }
        }
    }
}
