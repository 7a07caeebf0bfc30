/*
 * Runs the plugins property page for the project and reloads plugins only when the user is signed
 * in. PluginsLoaded and ErrorText tell the view how the last reload went. LoadProjectProperties
 * sets up two reactive sources before the base load, and both call ReloadPlugins. The first is a
 * throttled stream of plugin.xml files being added, changed or deleted in the project. The second
 * is the user logging in or out. Changes to the plugin list are forwarded as project property
 * changes, so the containing page sees that it has unsaved edits.
 */
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Modules.Cordova.ViewModels;
using Telerik.BlackDragon.Client.Services;
using Microsoft.VisualStudioTools.Project;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Properties;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PluginsPropertyPageViewModel : PluginsPropertyPageViewModelBase
    {
        private bool pluginsLoaded;
        private string errorText;

        [Import]
        public IAuthenticationService AuthenticationService { get; set; }

        [Import]
        public ISolutionExplorerSelectionService SelectionService { get; set; }

        /// <summary>
        /// Like ErrorText, the setter raises PropertyChanged only when the value actually differs.
        /// </summary>
        public bool PluginsLoaded
        {
            get { return this.pluginsLoaded; }
            set
            {
                if (this.pluginsLoaded != value)
                {
                    this.pluginsLoaded = value;
                    this.RaisePropertyChanged("PluginsLoaded");
                }
            }
        }

        public string ErrorText
        {
            get { return this.errorText; }
            set
            {
                if (this.errorText != value)
                {
                    this.errorText = value;
                    this.RaisePropertyChanged("ErrorText");
                }
            }
        }

        protected override void OnPluginsChanged()
        {
            base.OnPluginsChanged();
            // Raising a project property change marks the page as modified whenever the plugin
            // list changes.
            this.RaiseProjectPropertyChanged();
        }

        protected override async Task ReloadPlugins()
        {
            // When the user is not signed in, the base reload is skipped entirely. The view gets
            // the authentication message, and the loaded flag is cleared.
            if (this.AuthenticationService.IsUserAuthenticated())
            {
                this.PluginsLoaded = false;
                this.ErrorText = null;
                await base.ReloadPlugins();
                this.PluginsLoaded = true;
            }
            else
            {
                this.ErrorText = Resources.AuthenticationRequiredMessage;
                this.PluginsLoaded = false;
            }
        }

        protected override void OpenPluginXmlCore(string fullFilePath)
        {
            // The file opens in the project currently selected in Solution Explorer, not the one
            // taken from ProjectContext.
            var projectNode = this.SelectionService.CurrentProject<WelmelinProjectNode>();
            projectNode.OpenItem(fullFilePath, true);
        }

        protected override void LoadProjectProperties()
        {
            var projectNode = this.ProjectContext.GetProject<WelmelinProjectNode>();

            // FromEventPattern attaches its handler only while subscribed, so disposing the
            // subscription detaches it from the project node.
            var itemAddedObservable = Observable.FromEventPattern<EventHandler<HierarchyNodeEventArgs>, HierarchyNodeEventArgs>(h => projectNode.ItemAdded += h, h => projectNode.ItemAdded -= h);
            var itemChangedObservable = Observable.FromEventPattern<EventHandler<HierarchyNodeEventArgs>, HierarchyNodeEventArgs>(h => projectNode.ItemChanged += h, h => projectNode.ItemChanged -= h);
            var itemRemovedObservable = Observable.FromEventPattern<EventHandler<HierarchyNodeEventArgs>, HierarchyNodeEventArgs>(h => projectNode.ItemDeleted += h, h => projectNode.ItemDeleted -= h);
            var itemEventsObservable = itemAddedObservable.Merge(itemChangedObservable).Merge(itemRemovedObservable);

            // Only file nodes named plugin.xml, matched case-insensitively, pass through. Throttle
            // waits for one quiet second: events at 0s, 0.4s and 0.8s produce a single reload at
            // about 1.8s.
            var projectItemsSubscription = itemEventsObservable.Select(eventPattern => eventPattern.EventArgs.Child)
                                             .OfType<FileNode>()
                                             .Where(fileNode => fileNode.FileName.EqualsOrdinalIgnoreCase("plugin.xml"))
                                             .Throttle(TimeSpan.FromSeconds(1))
                                             .Subscribe(fileNode => this.ReloadPlugins());

            this.AddEventSubscription(projectItemsSubscription);

            var loginObservable = Observable.FromEventPattern(h => this.AuthenticationService.LoggedIn += h, h => this.AuthenticationService.LoggedIn -= h);
            var logoutObservable = Observable.FromEventPattern(h => this.AuthenticationService.LoggedOut += h, h => this.AuthenticationService.LoggedOut -= h);
            // Both login and logout trigger a reload. After a logout, ReloadPlugins takes the
            // unauthenticated branch and shows the authentication message.
            var loginChangedSubscription = loginObservable.Merge(logoutObservable).Subscribe(eventPattern => this.ReloadPlugins());

            this.AddEventSubscription(loginChangedSubscription);

            // The base load runs only after both subscriptions are in place.
            base.LoadProjectProperties();
        }
    }
}
