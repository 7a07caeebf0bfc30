/*
 * Lists recent projects and opens one of them, with an event raised when the list changes.
 */
using System;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.Services
{
    public interface IRecentProjectsService
    {
        event EventHandler RecentProjectsChanged;

        IEnumerable<RecentProject> GetRecentProjects();
        
        void OpenRecentProject(RecentProject recentProject);
    }
}
