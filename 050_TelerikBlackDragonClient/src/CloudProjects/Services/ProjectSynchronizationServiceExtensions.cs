/*
 * Synchronizes several projects together. One run is started for each project without waiting for
 * the previous one, and the returned task finishes once all the runs have finished.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.CloudProjects.Services
{
    public static class ProjectSynchronizationServiceExtensions
    {
        public static Task Synchronize(this IProjectSynchronizationService projectSynchronizationService, IEnumerable<WelmelinProjectNode> projects)
        {
            // An empty sequence gives a task that is already complete.
            return Task.WhenAll(projects.Select(project => projectSynchronizationService.Synchronize(project)));
        }
    }
}
