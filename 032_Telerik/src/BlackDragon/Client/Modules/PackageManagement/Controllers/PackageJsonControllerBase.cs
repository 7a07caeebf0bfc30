/*
 * Ties each project's package.json model to the project's lifetime. After MEF sets the imports,
 * the derived class subscribes to project events and routes them to the three Handle methods. On
 * load, the project's package.json file subscriptions are stored and the model is created. On
 * close, those subscriptions are disposed before the model is destroyed. A file change updates the
 * model.
 */
using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Modules.PackageManagement.Services;

namespace Telerik.BlackDragon.Client.Modules.PackageManagement.Controllers
{
    public abstract class PackageJsonControllerBase : IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Holds one disposable per loaded project, so closing the project can unhook its file
        /// subscriptions.
        /// </summary>
        private readonly ProjectSubscriptionsRegistry projectSubscriptionsRegistry = new ProjectSubscriptionsRegistry();

        [Import]
        public IPackageJsonLifecycleService PackageJsonLifecycleService { get; set; }

        public void OnImportsSatisfied()
        {
            this.SubscribeToProjectEvents();
        }

        protected abstract void SubscribeToProjectEvents();

        protected void HandleProjectLoad(IWelmelinProject project)
        {
            IDisposable packageJsonSubscriptions = this.SubscribeToPackageJsonFileEvents(project);
            // The registry's Add throws if a project is loaded twice without a close in between.
            this.projectSubscriptionsRegistry.AddSubscriptionsForProject(project, packageJsonSubscriptions);

            this.PackageJsonLifecycleService.CreatePackageJsonModelAsync(project);
        }

        protected void HandleProjectClose(IWelmelinProject project)
        {
            // Disposing first stops file-change handlers from requesting updates for a model that
            // is being destroyed.
            this.projectSubscriptionsRegistry.RemoveSubscriptionsForProject(project);
            this.PackageJsonLifecycleService.DestroyPackageJsonModel(project);
        }

        protected void HandlePackageJsonChanged(IWelmelinProject project)
        {
            this.PackageJsonLifecycleService.UpdatePackageJsonModelAsync(project);
        }

        protected abstract IDisposable SubscribeToPackageJsonFileEvents(IWelmelinProject project);
    }
}
