/*
 * Keeps one project context per project identity, building it on first request and disposing it
 * when the project is removed. GetContext and RemoveContext share the dictionary keyed by the
 * project's Identity. A context stays the same object across calls until RemoveContext runs for
 * that identity, after which the next GetContext builds a fresh one.
 */
namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties
{
    using System.ComponentModel.Composition;
    using System.Collections.Generic;

    using Telerik.BlackDragon.Client.WelmelinProject;
    
    [Export]
    public class ProjectPropertiesContextFactory
    {
        private readonly IDictionary<string, IProjectContext> contextByProjectIdentity = new Dictionary<string, IProjectContext>();

        public IProjectContext GetContext(IWelmelinProject projectNode)
        {
            IProjectContext currentContext;

            // Only a miss creates a new context, so repeated calls for the same identity get the
            // cached instance.
            if (!this.contextByProjectIdentity.TryGetValue(projectNode.Identity, out currentContext))
            {
                currentContext = new ProjectContext(projectNode);

                this.contextByProjectIdentity[projectNode.Identity] = currentContext;
            }

            return currentContext;
        }

        public void RemoveContext(string projectIdentity)
        {
            IProjectContext context;

            if (this.contextByProjectIdentity.TryGetValue(projectIdentity, out context))
            {
                // Removing before disposing keeps a later GetContext from handing out the disposed
                // context; an unknown identity is ignored.
                this.contextByProjectIdentity.Remove(projectIdentity);
                context.Dispose();
            }
        }
    }
}
