/*
 * Ties the base controller's package.json handling to project events. A project that is registered
 * or unregistered is loaded or closed. Each add, change or delete of that project's package.json
 * node calls HandlePackageJsonChanged, until the returned disposable detaches the handler.
 */
using System;
using System.ComponentModel.Composition;
using System.Reactive.Disposables;
using Microsoft.VisualStudioTools.Project;
using Telerik.BlackDragon.Client.Modules.PackageManagement.Controllers;
using Telerik.BlackDragon.Client.Modules.PackageManagement.Helpers;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Mobile.Controllers
{
    /// <summary>
    /// Keeps the package.json model of each open project: made when the project is registered, read again when its
    /// package.json is added, changed or deleted, dropped when the project is unregistered.
    /// </summary>
    internal class PackageJsonController : PackageJsonControllerBase, IController
    {
        [Import]
        public IWelmelinProjectRegistry ProjectRegistry { get; set; }

        protected override void SubscribeToProjectEvents()
        {
            this.ProjectRegistry.Registered += (sender, e) => this.HandleProjectLoad(e.Value);
            this.ProjectRegistry.Unregistered += (sender, e) => this.HandleProjectClose(e.Value);
        }

        protected override IDisposable SubscribeToPackageJsonFileEvents(IWelmelinProject project)
        {
            // The cast needs the project to be a WelmelinProjectNode; any other IWelmelinProject
            // throws InvalidCastException here.
            var projectNode = (WelmelinProjectNode)project;
            var packageJson = PackageJsonModelHelper.GetPackageJsonFileReference(project.FileSystemReference);
            EventHandler<HierarchyNodeEventArgs> onItem = (sender, e) =>
            {
                // Compares the reference built from the child's URL with the package.json
                // location, so other items in the project are ignored.
                if (FileSystemReference.Create(e.Child.Url) == packageJson)
                {
                    this.HandlePackageJsonChanged(project);
                }
            };

            projectNode.ItemAdded += onItem;
            projectNode.ItemChanged += onItem;
            projectNode.ItemDeleted += onItem;
            // Removing a handler needs the same delegate instance, which is why onItem is kept in
            // a variable and not written inline for each event.
            return Disposable.Create(() =>
            {
                projectNode.ItemAdded -= onItem;
                projectNode.ItemChanged -= onItem;
                projectNode.ItemDeleted -= onItem;
            });
        }
    }
}
