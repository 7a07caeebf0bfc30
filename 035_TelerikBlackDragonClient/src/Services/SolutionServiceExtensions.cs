/*
 * Lifts the solution extensions to a solution service by working on its CurrentSolution. Every
 * method returns null or false when no solution is loaded, so callers need no separate check.
 * HasCorrespondingFile builds a sibling path with another extension and reuses the item lookup,
 * and the info methods turn the current solution or project into data objects.
 */
using System.IO;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Services
{
    public static class SolutionServiceExtensions
    {
        public static IProject StartUpProject(this ISolutionService service)
        {
            var solution = service.CurrentSolution;
            if (solution != null)
            {
                // The startup project comes straight from the solution, unlike CurrentProject,
                // which follows the navigator selection.
                return solution.StartUpProject;
            }

            return null;
        }

        public static TProject CurrentProject<TProject>(this ISolutionService service) where TProject : class, IProject
        {
            var solution = service.CurrentSolution;
            if (solution != null)
            {
                return solution.CurrentProject<TProject>();
            }

            return null;
        }

        public static IProject CurrentProject(this ISolutionService service)
        {
            var solution = service.CurrentSolution;
            if (solution != null)
            {
                return solution.CurrentProject();
            }

            return null;
        }

        public static bool ContainsProject<TProject>(this ISolutionService service) where TProject : class, IProject
        {
            var solution = service.CurrentSolution;

            return solution != null && solution.ContainsProject<TProject>();
        }

        public static bool ContainsProject(this ISolutionService service)
        {
            return service.ContainsProject<IProject>();
        }

        public static bool TryGetProjectItem(this ISolutionService service, FileSystemReference file, out IProjectItem item)
        {
            // Set before the check so the out value is defined when no solution is loaded.
            item = null;

            var solution = service.CurrentSolution;

            return solution != null && solution.TryGetProjectItem(file, out item);
        }

        public static bool TryGetProject(this ISolutionService service, FileSystemReference file, out IProject item)
        {
            item = null;

            var solution = service.CurrentSolution;

            return solution != null && solution.TryGetProject(file, out item);
        }

        /// <summary>
        /// For \Sol\Proj\app.ts and ".js", Path.ChangeExtension yields \Sol\Proj\app.js, and true
        /// means a project item exists for that path; the path is not checked on disk.
        /// </summary>
        public static bool HasCorrespondingFile(this ISolutionService solutionService, IProjectItem projectItem, string extension)
        {
            IProjectItem correspondingProjItem;
            var correspondingFilePath = Path.ChangeExtension(projectItem.FileSystemReference.Path, extension);
            return solutionService.TryGetProjectItem(FileSystemReference.Create(correspondingFilePath), out correspondingProjItem);
        }

        public static ApplicationInfo GetApplicationInfo(this ISolutionService service)
        {
            var solution = service.CurrentSolution;
            if (solution != null)
            {
                return solution.ToApplicationInfo();
            }

            return null;
        }

        public static ApplicationProjectInfo GetProjectInfo(this ISolutionService service)
        {
            // Uses the navigator selection first and then the first project in the solution, so it
            // can differ from StartUpProject.
            IProject project = service.CurrentProject();
            if (project != null)
            {
                return project.ToProjectInfo();
            }

            return null;
        }
    }
}
