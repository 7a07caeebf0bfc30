/*
 * Extension methods that find projects and project items within a solution. A "current" project is
 * the one selected in the project navigator service when it exists, otherwise the first project
 * among the solution's items. Item lookup parses the first two path segments as solution and
 * project folder, except for virtual references, which are offered to each project in turn. The
 * non-generic overloads delegate to the generic ones with IProject.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Project
{
    public static class SolutionExtensions
    {
        /// <summary>
        /// Returns null only when the navigator has no selection of type T and the solution holds
        /// no item of type T.
        /// </summary>
        public static T CurrentProject<T>(this ISolution solution) where T : class, IProject
        {
            T currentProject = null;

            var projectNavigaorService = solution.ServiceProvider.GetService<IProjectNavigatorService>();
            if (projectNavigaorService != null)
            {
                currentProject = projectNavigaorService.SelectedProject<T>();
            }

            if (currentProject == null)
            {
                currentProject = solution.Items.OfType<T>().FirstOrDefault();
            }

            return currentProject;
        }

        /// <summary>
        /// Compares each project's own reference with the given one and returns the first match;
        /// item stays null when none matches.
        /// </summary>
        public static bool TryGetProject(this ISolution solution, FileSystemReference file, out IProject item)
        {
            item = null;

            foreach (var project in solution.Projects())
            {
                if (project.FileSystemReference == file)
                {
                    item = project;
                    return true;
                }
            }

            return false;
        }

        public static IProject CurrentProject(this ISolution solution)
        {
            return CurrentProject<IProject>(solution);
        }

        public static IEnumerable<T> Projects<T>(this ISolution solution) where T : IProject
        {
            return solution.Items.OfType<T>();
        }

        public static IEnumerable<IProject> Projects(this ISolution solution)
        {
            return Projects<IProject>(solution);
        }

        public static bool ContainsProject<T>(this ISolution solution) where T : IProject
        {
            return solution.Projects<T>().Any();
        }

        public static bool ContainsProject(this ISolution solution)
        {
            return ContainsProject<IProject>(solution);
        }

        /// <summary>
        /// For a path such as \Sol\Proj\a.js the split gives Sol, Proj, a.js; with three or more
        /// segments and Sol equal to the solution name, \Sol\Proj is looked up as the project,
        /// which then resolves the file itself.
        /// </summary>
        public static bool TryGetProjectItem(this ISolution solution, FileSystemReference file, out IProjectItem item)
        {
            if (file.IsVirtual)
            {
                return TryGetVirtualProjectItem(solution, file, out item);
            }

            item = null;

            var parts = file.Path.Split(new[] { System.IO.Path.DirectorySeparatorChar }, System.StringSplitOptions.RemoveEmptyEntries);
            // Fewer than three segments means the path names the solution or a project rather than
            // a file inside one, so the lookup fails.
            if (parts.Length >= 3 && solution.Name == parts[0])
            {
                var projectPath = System.IO.Path.DirectorySeparatorChar + string.Join(System.IO.Path.DirectorySeparatorChar.ToString(), parts.Take(2).ToArray());
                FileSystemReference projectReference = FileSystemReference.Create(projectPath);

                IProject project;
                if (solution.TryGetItem<IProject>(projectReference, out project))
                {
                    return project.TryGetProjectItem(file, out item);
                }
            }

            return false;
        }

        /// <summary>
        /// Virtual references carry no usable folder path, so each project is asked in order and
        /// the first one that knows the file wins.
        /// </summary>
        private static bool TryGetVirtualProjectItem(this ISolution solution, FileSystemReference file, out IProjectItem item)
        {
            item = null;

            foreach (var project in solution.Projects())
            {
                if (project.TryGetProjectItem(file, out item))
                {
                    return true;
                }
            }

            return false;
        }

        public static ApplicationInfo ToApplicationInfo(this ISolution solution)
        {
            var appInfo = new ApplicationInfo
            {
                AppId = solution.AppId,
                SolutionName = solution.Name
            };

            return appInfo;
        }
    }
}
