/*
 * Reports the active configuration name of the project selected in Solution Explorer, but only
 * when that selection is a WelmelinProjectNode, and raises a change notification when the solution
 * build manager reports a configuration change for that project. The constructor subscribes to
 * ActiveProjectConfigurationChange and registers a handler that unsubscribes when the build
 * manager service raises Disposing. ActiveConfiguration and GetActiveProjectMetadata look up the
 * active project again on each call, so they follow the current selection.
 */
using System;
using System.ComponentModel.Composition;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.Services.SolutionBuildManager;

namespace Telerik.BlackDragon.Client.Mobile.Services
{
    [Export(typeof(IProjectConfigurationService))]
    public class ProjectConfigurationService : ProjectConfigurationServiceBase
    {
        private readonly ISolutionExplorerSelectionService solutionService;
        private readonly ISolutionBuildManagerService solutionBuildManagerService;

        public override string ActiveConfiguration
        {
            get
            {
                return this.GetActiveProjectConfigurationName();
            }
        }

        [ImportingConstructor]
        public ProjectConfigurationService(ISelnoRex selnoRex, ISolutionBuildManagerService solutionUpdateService, ISolutionExplorerSelectionService solutionService)
        {
            this.solutionBuildManagerService = solutionUpdateService;
            this.solutionService = solutionService;
            this.SubscribeSolutionUpdateEvents();
            // The handler passed to HandleOnce removes this service's subscription when the build
            // manager service is disposing, so no handler stays attached to a disposed service.
            Telerik.BlackDragon.Common.Helpers.EventHelper.HandleOnce(
                (o, e) =>
                    {
                        this.UnsubscribeSolutionUpdateEvents();
                    },
                handler => solutionBuildManagerService.Disposing += handler,
                handler => solutionBuildManagerService.Disposing -= handler);
        }

        protected override IProjectMetadata GetActiveProjectMetadata()
        {
            var activeProject = this.GetActiveProject();
            // Null when nothing is selected or the selection is not a WelmelinProjectNode.
            return activeProject != null ? activeProject.Metadata : null;
        }

        private void OnActiveProjectConfigurationChange(object sender, ActiveProjectConfigurationChangeEventArgs e)
        {
            var activeProject = this.GetActiveProject();
            var eventHierarchy = e.Hierarchy;
            // Without an active Welmelin project, or without a hierarchy on the event, nothing is
            // raised.
            if (activeProject != null && eventHierarchy != null)
            {
                var projectProjectGuid = Guid.Empty;
                // If the property cannot be read, the guid stays Guid.Empty, which the checks
                // below rely on.
                activeProject.GetGuidProperty((uint)VSConstants.VSITEMID.Root, (int)__VSHPROPID.VSHPROPID_ProjectIDGuid, out projectProjectGuid);

                var eventHierarchyProjectGuid = Guid.Empty;
                eventHierarchy.GetGuidProperty((uint)VSConstants.VSITEMID.Root, (int)__VSHPROPID.VSHPROPID_ProjectIDGuid, out eventHierarchyProjectGuid);

                // An event whose hierarchy has no project id is ignored.
                if (eventHierarchyProjectGuid != Guid.Empty)
                {
                    // An active project without a readable id accepts any event. Otherwise the ids
                    // must match: an event for project B while project A is active raises nothing.
                    if (projectProjectGuid == Guid.Empty || projectProjectGuid == eventHierarchyProjectGuid)
                    {
                        this.RaiseActiveConfigurationChanged();
                    }
                }
            }
        }

        private void SubscribeSolutionUpdateEvents()
        {
            this.solutionBuildManagerService.ActiveProjectConfigurationChange += this.OnActiveProjectConfigurationChange;
        }

        private void UnsubscribeSolutionUpdateEvents()
        {
            this.solutionBuildManagerService.ActiveProjectConfigurationChange -= this.OnActiveProjectConfigurationChange;
        }

        /// <summary>
        /// Returns null when the selection is not an WelmelinProjectNode.
        /// </summary>
        private WelmelinProjectNode GetActiveProject()
        {
            return this.solutionService.ActiveProject<WelmelinProjectNode>();
        }

        private string GetActiveProjectConfigurationName()
        {
            var project = this.GetActiveProject();
            // The canonical name comes from the build manager's configuration for the currently
            // selected project.
            var name = this.solutionBuildManagerService.GetActiveProjectConfiguration(project).CanonicalName;
            return name;
        }
    }
}
