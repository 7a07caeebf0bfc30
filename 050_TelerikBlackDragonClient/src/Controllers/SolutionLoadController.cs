/*
 * Watches solution and project events to find opened projects that the imported project upgraders
 * can upgrade, and records them per project. It then offers the upgrade in a notification.
 * Projects that open while a solution is loading are only recorded, and one prompt follows when
 * the solution finishes opening. A project opened into an already loaded solution prompts right
 * away. Accepting runs pre-close steps, then saves, closes, post-processes and reloads each
 * project that needs it. Each opened project is also checked against a minimum Cordova framework
 * version and unloaded if it is older.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudioTools;
using Microsoft.VisualStudioTools.Project;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.Services.SolutionListener;
using Telerik.BlackDragon.Common.Data;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using Telerik.BlackDragon.Client.Properties;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Common.Helpers;
using System.ComponentModel;
using EnvDTE;
using Ookii.Dialogs.Wpf;
using Microsoft.Build.Execution;
using Microsoft.Build.Construction;
using EnvDTE80;
using Microsoft.Build.Evaluation;
using StringExtensions = Telerik.BlackDragon.StringExtensions;
using System.Security;
using Microsoft.VisualStudio.Shell;
using System.Reactive.Threading.Tasks;
using Telerik.BlackDragon.Client.Modules.CryptographicIdentityStore;

namespace Telerik.BlackDragon.Client.Controllers
{
    internal class SolutionLoadController : IController, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Maps each open project with at least one applicable upgrade to the upgrade details its
        /// upgraders reported. Entries are removed on project close by matching the file name
        /// case-insensitively.
        /// </summary>
        private IDictionary<ProjectInfo, IEnumerable<WorkspaceUpgradeInfo>> upgradeableProjects;
        /// <summary>
        /// True between the solution's after-open and after-close events. While it is false,
        /// projects opened during solution load are recorded without prompting, so a single prompt
        /// covers them all.
        /// </summary>
        private bool isSolutionLoaded;

        [Import]
        public ISelnoRex SelnoRex { get; set; }

        [Import]
        public INotificationService NotificationService { get; set; }

        [ImportMany]
        public IEnumerable<IProjectUpgrader> ProjectUpgraders { get; set; }

        [Import]
        public ISolutionListenerService SolutionListenerService { get; set; }

        /// <summary>
        /// Seeds the loaded flag from the current solution state before subscribing, so a solution
        /// already open at composition time counts as loaded.
        /// </summary>
        public void OnImportsSatisfied()
        {
            var solution = this.SelnoRex.DTE.Solution;
            this.isSolutionLoaded = solution != null && solution.IsOpen;
            this.upgradeableProjects = new Dictionary<ProjectInfo, IEnumerable<WorkspaceUpgradeInfo>>();

            this.AttachEventHandlers();
        }

        private void AttachEventHandlers()
        {
            // Each subscription wraps a listener-service event as an observable and forwards it to
            // its handler. Only the project open and close handlers use the event arguments.
            var afterOpenSolution = Observable
                .FromEventPattern<SolutionAfterOpenEventArgs>(
                    handler => SolutionListenerService.AfterOpenSolution += handler,
                    handler => SolutionListenerService.AfterOpenSolution -= handler)
                .Subscribe(_ => this.OnAfterOpenSolution());

            var beforeCloseSolution = Observable
                .FromEventPattern<SolutionCloseEventArgs>(
                    handler => SolutionListenerService.BeforeCloseSolution += handler,
                    handler => SolutionListenerService.BeforeCloseSolution -= handler)
                .Subscribe(_ => this.OnBeforeCloseSolution());

            var afterCloseSolution = Observable
                .FromEventPattern<SolutionCloseEventArgs>(
                    handler => SolutionListenerService.AfterCloseSolution += handler,
                    handler => SolutionListenerService.AfterCloseSolution -= handler)
                .Subscribe(_ => this.OnAfterCloseSolution());

            var afterOpenProject = Observable
                .FromEventPattern<SolutionOpenProjectEventArgs>(
                    handler => SolutionListenerService.AfterOpenProject += handler,
                    handler => SolutionListenerService.AfterOpenProject -= handler)
                .Subscribe(args => this.OnAfterOpenProject(args.EventArgs));

            var beforeCloseProject = Observable
                .FromEventPattern<SolutionCloseProjectEventArgs>(
                    handler => SolutionListenerService.BeforeCloseProject += handler,
                    handler => SolutionListenerService.BeforeCloseProject -= handler)
                .Subscribe(args => this.OnBeforeCloseProject(args.EventArgs));

            // Grouped so that one Dispose detaches all five handlers from the listener service.
            var disposables = new CompositeDisposable(
                afterOpenSolution, 
                beforeCloseSolution, 
                afterCloseSolution, 
                afterOpenProject, 
                beforeCloseProject);

            // The Disposing handler disposes the grouped subscriptions.
            EventHelper.HandleOnce(
                (s, e) => disposables.Dispose(),
                handler => SolutionListenerService.Disposing += handler,
                handler => SolutionListenerService.Disposing -= handler);
        }
        
        /// <summary>
        /// Upgrades recorded for projects that opened during solution load are offered here in one
        /// combined prompt.
        /// </summary>
        private void OnAfterOpenSolution()
        {
            this.isSolutionLoaded = true;
            this.PromptToUpgradeIfNecessary();
        }

        /// <summary>
        /// Dropping all recorded projects keeps upgrades of a closing solution from being offered
        /// later.
        /// </summary>
        private void OnBeforeCloseSolution()
        {
            this.upgradeableProjects.Clear();
        }

        private void OnAfterCloseSolution()
        {
            this.isSolutionLoaded = false;
        }

        /// <summary>
        /// Builds the project's description and asks each matching upgrader for upgrade details,
        /// passing the results through WithValues. The project is recorded only if any results
        /// remain.
        /// </summary>
        private void OnAfterOpenProject(SolutionOpenProjectEventArgs e)
        {
            var projectInfo = this.CreateProjectInfo(e.Hierarchy);

            // Always get the latest available upgraders, as new upgraders can be installed within the VS session.
            var applicableUpgraders = this.GetUpgraders(projectInfo)
                .Select(u => u.GetUpgradeDetails(projectInfo.ProjectFileName))
                .WithValues();

            var workspaceUpgrades = applicableUpgraders.ToArray();
            if (workspaceUpgrades.Any())
            {
                this.upgradeableProjects[projectInfo] = workspaceUpgrades;
                // The prompt reads the whole dictionary, so it lists every recorded project, not
                // just this one.
                if (this.isSolutionLoaded)
                {
                    this.PromptToUpgradeIfNecessary();
                }
            }

            // The version check runs for every opened project, whether or not it had upgrades.
            this.VerifyCordovaVersion(e.Hierarchy);
        }

        private void OnBeforeCloseProject(SolutionCloseProjectEventArgs e)
        {
            // A closing project with no recorded entry is ignored.
            var closedProjectFileName = GetProjectFileName(e.Hierarchy);
            var projectInfoToRemove = this.upgradeableProjects.Keys.FirstOrDefault(project => project.ProjectFileName.EqualsOrdinalIgnoreCase(closedProjectFileName));

            if (projectInfoToRemove != null)
            {
                this.upgradeableProjects.Remove(projectInfoToRemove);
            }
        }

        /// <summary>
        /// Only hierarchies with a Cordova project node are checked. If the project's framework
        /// version is below the node's minimum supported version, the user is warned. The project
        /// is then unloaded, marked as unloaded by the user, using the GUID parsed from its
        /// ProjectGuid property.
        /// </summary>
        private void VerifyCordovaVersion(IVsHierarchy pHierarchy)
        {
            var cordovaProjectNode = pHierarchy.GetProjectNode<CordovaProjectNode>();
            if (cordovaProjectNode != null)
            {
                var actualVersion = cordovaProjectNode.Metadata.GetFrameworkVersion();
                var minVersion = cordovaProjectNode.GetMinimumSupportedVersion();

                if (actualVersion < minVersion)
                {
                    NotificationService.Push(Resources.AppBuilder, string.Format(Resources.UnsupportedCordovaVersionFormat, cordovaProjectNode.Caption, actualVersion), NotificationImage.Warning);
            
                    var solutionService = SelnoRex.GetService<IVsSolution4, SVsSolution>();
                    var projectGuid = Guid.Parse(cordovaProjectNode.GetProjectProperty("ProjectGuid"));

                    solutionService.UnloadProject(ref projectGuid, (uint)_VSProjectUnloadStatus.UNLOADSTATUS_UnloadedByUser);
                }
            }
        }

        /// <summary>
        /// Gathers the caption, the aggregate type GUID string and the file name. ProjectInfo
        /// parses the GUID string and, for Welmelin projects, reads the project GUID from the node.
        /// </summary>
        private ProjectInfo CreateProjectInfo(IVsHierarchy pHierarchy)
        {
            var projectName = this.GetProjectName(pHierarchy);
            var projectTypeGuids = GetOpenProjectTypeGuids(pHierarchy);
            var projectFileName = GetProjectFileName(pHierarchy);

            return new ProjectInfo(projectName, projectTypeGuids, projectFileName, pHierarchy);
        }

        /// <summary>
        /// Builds one message naming every recorded project and listing each upgrade once by name
        /// across all of them. For example, if two projects both report an upgrade named X, X is
        /// listed once. Nothing is shown when no project is recorded. Choosing the notification's
        /// action runs UpgradeSolution.
        /// </summary>
        private void PromptToUpgradeIfNecessary()
        {
            if (this.upgradeableProjects.Count == 0)
            {
                return;
            }

            var messageStringBuilder = new StringBuilder();
            messageStringBuilder.AppendLine(Resources.ProjectsUpgradeIntroduction).AppendLine();
            messageStringBuilder.AppendLine(Resources.ProjectsUpgradeProposal);

            var upgradableProjectNames = this.upgradeableProjects.Keys.Select(projectInfo => projectInfo.ProjectName);
            messageStringBuilder.AppendLine(string.Join(", ", upgradableProjectNames)).AppendLine();
            messageStringBuilder.AppendLine(Resources.UpgradeListMessage);

            var possibleUpgrades = this.upgradeableProjects.Values
                .SelectMany(i => i)
                .DistinctBy(i => i.Name);

            foreach (var possibleUpgrade in possibleUpgrades)
            {
                messageStringBuilder.AppendFormat("- {0}: {1}", possibleUpgrade.Name, possibleUpgrade.Description).AppendLine();
            }

            messageStringBuilder.AppendLine().AppendLine(Resources.UpgradeNote).AppendLine();
            messageStringBuilder.AppendLine(Resources.ProjectsUpgradeQuestion);
            
            this.NotificationService.Push("Upgrade Projects", messageStringBuilder.ToString(), NotificationImage.Question, this.UpgradeSolution);
        }

        /// <summary>
        /// Works in two passes. First every matching upgrader runs its pre-close step, and a
        /// project is remembered if any upgrader returns true. Then only those projects are saved,
        /// closed, given each matching upgrader's post-close step, and reloaded. The final
        /// notification lists all recorded projects, including ones no upgrader changed.
        /// </summary>
        private void UpgradeSolution()
        {
            var vsSolution = this.GetVsSolutionService();
            var vsSolution4 = (IVsSolution4)vsSolution;

            string solutionFile, userOptions, directory;
            vsSolution.GetSolutionInfo(out directory, out solutionFile, out userOptions);

            // Copied to an array because closing a project raises the before-close-project event,
            // which removes entries from the dictionary. Enumerating the dictionary itself while
            // that happens would throw.
            var projectInfos = this.upgradeableProjects.Keys.ToArray();

            var preUpgradedProjects = new HashSet<string>();
            foreach (var projectInfo in projectInfos)
            {
                var upgraders = this.GetUpgraders(projectInfo);
                foreach (var upgrader in upgraders)
                {
                    if (upgrader.PreSolutionCloseUpgrade(projectInfo.ProjectFileName, projectInfo.VSHierarchy))
                    {
                        preUpgradedProjects.Add(projectInfo.ProjectFileName);
                    }
                }
            }

            foreach (var projectInfo in projectInfos.Where(x => preUpgradedProjects.Contains(x.ProjectFileName)))
            {
                // Evaluated before the project is closed, so CanUpgrade is asked before any
                // post-close step changes the file.
                var upgraders = this.GetUpgraders(projectInfo).ToArray();
                vsSolution.SaveSolutionElement(0, projectInfo.VSHierarchy, 0);
                // The project is saved and closed before the post-close step, so the upgraders
                // work on the project file while the IDE is not holding it. It is reloaded
                // afterwards.
                vsSolution.CloseSolutionElement(0x1001Eu, projectInfo.VSHierarchy, 0);
                foreach (var upgrader in upgraders)
                {
                    upgrader.PostSolutionCloseUpgrade(projectInfo.ProjectFileName);
                }
                var projectGuid = projectInfo.ProjectGuid;
                // ProjectGuid is the default all-zero value unless the hierarchy has an
                // WelmelinProjectNode.
                vsSolution4.ReloadProject(ref projectGuid);
            }

            var upgradedProjectNames = projectInfos.Select(projectInfo => projectInfo.ProjectName);
            var projectsList = string.Join(Environment.NewLine, upgradedProjectNames);
            this.NotificationService.Push(Resources.AppBuilder, string.Format(Resources.ProjectsUpgradedFormat, projectsList), NotificationImage.Warning);
        }

        /// <summary>
        /// An upgrader applies when it shares at least one type GUID with the project and its
        /// CanUpgrade accepts the project file. The query is re-run against the imported upgraders
        /// on each call.
        /// </summary>
        private IEnumerable<IProjectUpgrader> GetUpgraders(ProjectInfo projectInfo)
        {       
            return this.ProjectUpgraders.Where(projectInfo.CanBeUpgradedBy);
        }

        /// <summary>
        /// Reads the project's caption through its solution reference.
        /// </summary>
        private string GetProjectName(IVsHierarchy project)
        {
            var solutionService = this.GetVsSolutionService();
            solutionService.GetProjrefOfProject(project, out var projref);

            solutionService.GetProjectInfoOfProjref(projref, (int)__VSHPROPID.VSHPROPID_Caption, out var caption);

            return (string)caption;
        }      

        /// <summary>
        /// Returns the semicolon-delimited aggregate project type GUIDs, or an empty string when
        /// the hierarchy is not aggregatable or the call does not return S_OK.
        /// </summary>
        private static string GetOpenProjectTypeGuids(IVsHierarchy project)
        {
            var aggregatableProject = project as IVsAggregatableProject;

            if (aggregatableProject != null && aggregatableProject.GetAggregateProjectTypeGuids(out var projectTypeGuids) == VSConstants.S_OK)
            {
                return projectTypeGuids;
            }

            return string.Empty;
        }

        /// <summary>
        /// Uses the root item's document moniker as the file name. A hierarchy that is not an
        /// IVsProject yields an empty string.
        /// </summary>
        private static string GetProjectFileName(IVsHierarchy project)
        {
            var vsProject = project as IVsProject;
            if (vsProject != null)
            {
                vsProject.GetMkDocument(VSConstants.VSITEMID_ROOT, out var projectFileName);
                return projectFileName;
            }

            return string.Empty;
        }

        private IVsSolution GetVsSolutionService()
        {
            return this.SelnoRex.GetService<IVsSolution, SVsSolution>();
        }

        /// <summary>
        /// Holds what the upgraders and the prompt need about one opened project. Values are set
        /// only in the constructor.
        /// </summary>
        private class ProjectInfo
        {
            public ProjectInfo(string projectName, string projectTypeGuids, string projectFileName, IVsHierarchy hierarchy)
            {
                this.ProjectName = projectName;
                this.ProjectTypeGuids = Utilities.GuidsArrayFromSemicolonDelimitedStringOfGuids(projectTypeGuids);
                this.ProjectFileName = projectFileName;
                this.VSHierarchy = hierarchy;

                var project = hierarchy.GetProjectNode<WelmelinProjectNode>();
                if (project != null)
                {
                    this.ProjectGuid = project.ProjectIDGuid;
                }
            }

            public IVsHierarchy VSHierarchy { get; private set; }
            public string ProjectName { get; private set; }
            public Guid[] ProjectTypeGuids { get; private set; }
            public string ProjectFileName { get; private set; }
            public Guid ProjectGuid { get; private set; }
            /// <summary>
            /// For example, a project with types A and B matches an upgrader declaring B, provided
            /// CanUpgrade also returns true for the project file.
            /// </summary>
            public bool CanBeUpgradedBy(IProjectUpgrader upgrader)
            {
                return upgrader.ProjectTypeGuids.Any(projectTypeGuid => this.ProjectTypeGuids.Contains(projectTypeGuid)) && upgrader.CanUpgrade(this.ProjectFileName);
            }
        }
    }
}
