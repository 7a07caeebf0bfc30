/*
 * Maps each project to the single disposable that bundles its subscriptions, so they are released
 * together when the project goes away.
 */
using System;
using System.Collections.Generic;
using Telerik.BlackDragon.Client.Mobile;

namespace Telerik.BlackDragon.Client.Modules.PackageManagement.Controllers
{
    public class ProjectSubscriptionsRegistry
    {
        private readonly IDictionary<IWelmelinProject, IDisposable> projectSubscriptionsDictionary = new Dictionary<IWelmelinProject, IDisposable>();

        public void AddSubscriptionsForProject(IWelmelinProject project, IDisposable subscriptions)
        {
            // Dictionary.Add throws ArgumentException if the project already has an entry, so a
            // second add without a remove fails instead of overwriting.
            this.projectSubscriptionsDictionary.Add(project, subscriptions);
        }

        public void RemoveSubscriptionsForProject(IWelmelinProject project)
        {
            IDisposable subscriptions;
            // Removing a project that has no entry, or removing it twice, does nothing.
            if (!this.projectSubscriptionsDictionary.TryGetValue(project, out subscriptions))
            {
                return;
            }

            subscriptions.Dispose();
            this.projectSubscriptionsDictionary.Remove(project);
        }
    }
}
