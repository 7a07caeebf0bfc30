/*
 * Manages tutorial projects kept in one folder under the IDE's default projects location, each
 * addressed by a project name that must resolve to a sub-folder of it. Creating a project wipes
 * and recreates that folder, extracts the tutorial's zip archive and a resources folder into it,
 * then creates, fills and saves a solution on the synchronization context; opening an existing
 * project silently opens its first .sln. Both run on the thread pool inside a progress-monitor
 * task and return before the work finishes. Simulator processes are found by matching their
 * command line against the project path. OnImportsSatisfied must run before any other member,
 * since it sets the solution service and folder path they all use.
 */
namespace Telerik.BlackDragon.Client.Tutorials.NativeJsBridges
{
    using System;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Management;
    using System.Reactive.Concurrency;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell.Interop;
    using Extensions;
    using WelmelinProject;
    using Mobile;
    using Mobile.Simulator.Services;
    using Project;
    using SharpCompress.Archives;
    using SharpCompress.Common;
    using UI.Services;
    using VersionControl;
    using Common.Helpers;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Client.Tutorials.Services;

    [Export]
    public class ProjectHelperBridge : IPartImportsSatisfiedNotification
    {
        private const string TutorialProjectsFolderName = "Interactive Tutorial Projects";
        private const string TutorialsWebAppContentRelativePathFormat = @"content\tutorials\{0}";
        private const string CordovaAppResourcesFolderName = "cordovaResources";
        private const string NativeScriptAppResourcesFolderName = "nativeScriptResources";
        
        /// <summary>
        /// Both fields stay null until OnImportsSatisfied runs.
        /// </summary>
        private IVsSolution solutionService;
        private string tutorialProjectsFolderPath;

        [Import]
        public GithubHelper GithubHelper { get; set; }

        [Import]
        public ISelnoRex SelnoRex { get; set; }

        [Import]
        public ISolutionExplorerSelectionService SelectionService { get; set; }

        [Import]
        public IVsSolutionHelper VsSolutionHelper { get; set; }

        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        [Import]
        public IProgressMonitor ProgressMonitor { get; set; }

        [Import]
        public ISimulatorService SimulatorService { get; set; }

        [Import]
        public IProgressDialogService ProgressDialogService { get; set; }

        [Import]
        public ITutorialsService TutorialsService { get; set; }

        [Import]
        public SynchronizationContext SynchronizationContext { get; set; }

        public void OnImportsSatisfied()
        {
            this.solutionService = this.SelnoRex.GetService<IVsSolution, SVsSolution>();
            // For example, a default location of C:\Projects gives C:\Projects\Interactive
            // Tutorial Projects.
            this.tutorialProjectsFolderPath = Path.Combine(this.VsSolutionHelper.GetProjectsDefaultLocation(), TutorialProjectsFolderName);
            // Created up front so that later existence checks, searches and extraction always have
            // a parent folder.
            this.FileSystemHelper.EnsureDirectoryExists(this.tutorialProjectsFolderPath);
        }

        /// <summary>
        /// Returns true only when the project folder holds at least one .sln file at any depth, so
        /// a folder without a solution counts as absent; a name escaping the tutorial folder throws
        /// from GetSolutionPath.
        /// </summary>
        public bool CheckIfProjectExists(string projectName)
        {
            var solutionFilePath = this.GetProjectSlnFilePath(projectName);
            return !string.IsNullOrEmpty(solutionFilePath);
        }

        public void OpenProject(string projectName)
        {
            var solutionPath = this.GetSolutionPath(projectName);
            // The open solution's directory comes back with its trailing separator trimmed and is
            // compared case-insensitively, so reopening the same tutorial does nothing.
            if (this.GetCurrentOpenProjectSolutionPath().EqualsOrdinalIgnoreCase(solutionPath))
            {
                return;
            }

            // Resolved to the first .sln found anywhere under the project folder.
            var solutionFilePath = this.GetProjectSlnFilePath(projectName);
            Action openProject = () => 
            {
                this.solutionService.OpenSolutionFile((uint)__VSSLNOPENOPTIONS.SLNOPENOPT_Silent, solutionFilePath);
            };

            // Returns as soon as the task is queued, before the solution is open.
            this.RunProjectOpenTask(projectName, openProject);
        }

        public bool CreateProject(string tutorialName, string tutorialType, string projectName)
        {
            // Any open solution is closed first, because the project folder is about to be deleted
            // and rebuilt.
            if(this.solutionService.HasOpenedSolution())
            {
                this.solutionService.CloseSolution();
            }
            
            // The parse ignores case and yields null for text that names no ProjectFramework
            // member, which the next check turns into an ArgumentException.
            var projectFramework = EnumHelper.Parse<ProjectFramework>(tutorialType, true);
            if (projectFramework == null)
            {
                throw new ArgumentException("The value does not represent valid ProjectFramework: " + tutorialType);
            }

            var solutionPath = this.GetSolutionPath(projectName);
            // The project sits one level below its solution folder, e.g. ...\Interactive Tutorial
            // Projects\Demo\Demo.
            var projectPath = Path.Combine(solutionPath, projectName);

            // Any existing folder with this name is deleted here, so a previous tutorial project
            // of the same name is lost.
            if (!this.TryInitializeProjectDirectory(solutionPath, projectPath))
            {
                return false;
            }

            Action openProject = () =>
            {
                this.CreateAndOpenTutorialProject(tutorialName, projectFramework.Value, projectName, projectPath);
            };

            this.RunProjectOpenTask(projectName, openProject);
            // True only means the folders were prepared; extraction and opening happen later, and
            // their failures do not affect this result.
            return true;
        }

        public bool IsSimulatorOpenForProject(string projectName)
        {
            var runningSimulatorProcess = this.GetSimulatorProcessByProjectPath(projectName);

            return runningSimulatorProcess != null;
        }

        public void CloseSimulatorProcess(string projectName)
        {
            var simulatorProcess = this.GetSimulatorProcessByProjectPath(projectName);
            // Id of the simulator the simulator service itself tracks, if any.
            var simulatorProcessId = this.SimulatorService.RunningSimulatorProcessId;

            // The process the service launched is shut down through the service; any other
            // matching simulator is ended directly through ProcessHelper.
            if (simulatorProcessId.HasValue && simulatorProcess.Id == simulatorProcessId.Value)
            {
                this.SimulatorService.ShutdownSimulator();
            }
            else
            {
                ProcessHelper.ExitProcess(simulatorProcess);
            }

            // Blocks the caller until the process has actually exited.
            simulatorProcess.WaitForExit();
        }

        /// <summary>
        /// Rejects names that leave the tutorial folder: "..\Other" resolves to a sibling folder, a
        /// rooted name replaces the base outright, and an empty name resolves to the base itself,
        /// which lacks the trailing separator; all three throw.
        /// </summary>
        public string GetSolutionPath(string projectName)
        {
            var solutionPath = Path.Combine(this.tutorialProjectsFolderPath, projectName);
            // The appended separator stops a sibling such as "Interactive Tutorial ProjectsX" from
            // passing the prefix check.
            var basePath = Path.GetFullPath(this.tutorialProjectsFolderPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!Path.GetFullPath(solutionPath).StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("The project name does not denote a folder inside the tutorial projects folder: " + projectName);
            }

            return solutionPath;
        }

        /// <summary>
        /// Returns the open solution's directory without a trailing separator, or an empty string
        /// when the property call fails or no directory is set.
        /// </summary>
        private string GetCurrentOpenProjectSolutionPath()
        {
            object pbstrSolutionDirectory;
            if (this.solutionService.GetProperty((int)__VSPROPID.VSPROPID_SolutionDirectory, out pbstrSolutionDirectory) == VSConstants.S_OK)
            {
                var currentDirectory = pbstrSolutionDirectory as string;
                if (!string.IsNullOrEmpty(currentDirectory))
                {
                    currentDirectory = currentDirectory.TrimEnd(Path.DirectorySeparatorChar);

                    return currentDirectory;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// An empty string means the folder does not exist, and null means it holds no .sln;
        /// callers treat both as missing via IsNullOrEmpty.
        /// </summary>
        private string GetProjectSlnFilePath(string projectName)
        {
            var solutionPath = this.GetSolutionPath(projectName);
            if (this.FileSystemHelper.DirectoryExists(solutionPath))
            {
                return Directory.GetFiles(solutionPath, "*.sln", SearchOption.AllDirectories).FirstOrDefault();
            }

            return string.Empty;
        }

        /// <summary>
        /// Deletes the whole solution folder if present, then recreates it and the nested project
        /// folder; any exception becomes false.
        /// </summary>
        private bool TryInitializeProjectDirectory(string solutionPath, string projectPath)
        {
            try
            {
                if (this.FileSystemHelper.DirectoryExists(solutionPath))
                {
                    this.FileSystemHelper.Delete(solutionPath);
                }

                this.FileSystemHelper.EnsureDirectoryExists(solutionPath);
                this.FileSystemHelper.EnsureDirectoryExists(projectPath);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Extraction runs on the calling thread-pool thread, while the solution calls are posted
        /// to the synchronization context; Post returns at once, so this method finishes before the
        /// solution exists.
        /// </summary>
        private void CreateAndOpenTutorialProject(string tutorialName, ProjectFramework projectType, string projectName, string projectPath)
        {
            var projectFileEntryPath = this.ExtractProjectFiles(tutorialName, projectType, projectPath);
            this.SynchronizationContext.Post(() => 
            {
                // The solution is created, the extracted project file is added to it, and only
                // then is it saved, so the saved solution includes the project.
                this.solutionService.CreateSolution(this.FileSystemHelper, this.tutorialProjectsFolderPath, projectName);
                this.solutionService.OpenProject(projectFileEntryPath);
                this.solutionService.SaveSolution();
            });
        }

        private string ExtractProjectFiles(string tutorialName, ProjectFramework projectType, string projectPath)
        {
            // For a tutorial named "intro" the archive is
            // <TutorialsWebResourcesBasePath>\content\tutorials\intro.zip.
            var archiveFileName = string.Format("{0}.zip", tutorialName);
            var archiveFilePath = Path.Combine(this.TutorialsService.TutorialsWebResourcesBasePath, string.Format(TutorialsWebAppContentRelativePathFormat, archiveFileName));
            string projectFileEntryPath = string.Empty;
            using (var archive = ArchiveFactory.Open(archiveFilePath))
            {
                foreach (var entry in archive.GetFileEntries())
                {
                    // Entries keep their relative paths inside the project folder; missing
                    // sub-folders are created and existing files are overwritten.
                    var entryTargetPath = Path.Combine(projectPath, entry.GetFilePath());
                    this.FileSystemHelper.EnsureDirectoryExists(Path.GetDirectoryName(entryTargetPath));

                    entry.WriteToFile(entryTargetPath, new ExtractionOptions { Overwrite = true });
                }

                // Cordova projects get cordovaResources copied to App_Resources; every other
                // framework gets nativeScriptResources copied to app\App_Resources.
                var resourcesRelativePath = projectType == ProjectFramework.Cordova ? CordovaAppResourcesFolderName : NativeScriptAppResourcesFolderName;
                var resourcesFolderPath = projectType == ProjectFramework.Cordova ? "App_Resources" : @"app\App_Resources";

                var sourceResourcesFolder = Path.Combine(this.TutorialsService.TutorialsWebResourcesBasePath, string.Format(TutorialsWebAppContentRelativePathFormat, resourcesRelativePath));
                var targetResourcesFolder = Path.Combine(projectPath, resourcesFolderPath);

                this.FileSystemHelper.CopyDirectory(sourceResourcesFolder, targetResourcesFolder, true);

                // The archive's ".abproject" entry gives the project file path that the posted
                // OpenProject call receives.
                var projectFileEntry = archive.GetFileEntry(".abproject");
                var projectEntryPath = Path.Combine(projectPath, projectFileEntry.GetFilePath());
                projectFileEntryPath = projectEntryPath;
            }

            return projectFileEntryPath;
        }

        /// <summary>
        /// Queries running processes named Welmelin.Simulator.exe and returns the first one whose
        /// command line contains the project path, or null when none match.
        /// </summary>
        private Process GetSimulatorProcessByProjectPath(string projectName)
        {
            var projectPath = Path.Combine(this.tutorialProjectsFolderPath, projectName);

            var queryString = string.Format("SELECT ProcessId, CommandLine FROM Win32_Process WHERE Name='{0}'", "Welmelin.Simulator.exe");
            var objectSearcher = new ManagementObjectSearcher(queryString);
            var results = objectSearcher.Get();

            foreach (var result in results)
            {
                var commandLine = result["CommandLine"] as string;
                if (commandLine != null && commandLine.Contains(projectPath))
                {
                    var process = Process.GetProcessById(Convert.ToInt32(result["ProcessId"]));
                    return process;
                }
            }

            return null;
        }

        /// <summary>
        /// The task is not returned, so callers cannot wait on it; the progress-monitor scope is
        /// disposed when openProject returns or throws.
        /// </summary>
        private void RunProjectOpenTask(string projectName, Action openProject)
        {
            Task.Run(() => 
            {
                var message = string.Format("Opening \"{0}\" project", projectName);

                using (this.ProgressMonitor.BeginTask(message))
                {
                    openProject();
                }
            });
        }
    }
}
