/*
 * Event data naming a project and a project item. Both are fixed at construction and are not
 * checked, so either may be null.
 */
using System;

namespace Telerik.BlackDragon.Client.Project
{
    public class ProjectItemEventArgs : EventArgs
    {
        private readonly IProject project;
        private readonly IProjectItem projectItem;

        public ProjectItemEventArgs(IProject project, IProjectItem projectItem)
        {
            this.project = project;
            this.projectItem = projectItem;
        }

        public IProject Project
        {
            get
            {
                return this.project;
            }
        }

        public IProjectItem ProjectItem
        {
            get
            {
                return this.projectItem;
            }
        }
    }
}
