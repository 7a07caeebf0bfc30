/*
 * Adds typed shortcuts over the selection service. Each filters a project sequence to TProject and
 * returns the first match, or default(TProject), which is null for classes, when nothing matches.
 */
using System.Linq;

using EnvDTE;

using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudioTools.Project;
using Microsoft.VisualStudioTools.Project.Automation;
using VsShell = Microsoft.VisualStudio.Shell;

namespace Telerik.BlackDragon.Client.Services
{
    public static class SolutionExplorerSelectionServiceExtensions
    {
        /// <summary>
        /// CurrentProject reads SelectedProjects, while ActiveProject reads ActiveProjects.
        /// </summary>
        public static TProject CurrentProject<TProject>(this ISolutionExplorerSelectionService service)
        {
            return service.SelectedProjects.OfType<TProject>().FirstOrDefault();
        }
        
        public static TProject ActiveProject<TProject>(this ISolutionExplorerSelectionService service)
        {
            return service.ActiveProjects.OfType<TProject>().FirstOrDefault();
        }
    }
}
