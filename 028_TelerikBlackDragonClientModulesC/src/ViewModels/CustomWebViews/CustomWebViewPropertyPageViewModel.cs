namespace Telerik.BlackDragon.Client.Modules.Cordova.ViewModels.CustomWebViews
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Threading.Tasks;

    using Telerik.BlackDragon.Client.Modules.Cordova.Properties;
    using Telerik.BlackDragon.Client.Modules.PackageManagement.Services;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
    using Telerik.BlackDragon.Client.Project;
    using Telerik.BlackDragon.Common;
    using Telerik.BlackDragon.Client.UI.Commands;
    using Telerik.BlackDragon.Common.Data;
    using Telerik.BlackDragon.Client.Mobile;

    public abstract class CustomWebViewPropertyPageViewModel : PropertyPageViewModelBase<KeyValuePair<string, WebViewType>>
    {
        private bool isCustomWebViewSupported;
        private bool isSilentWebViewChange;

        private readonly KeyValuePair<string, WebViewType> defaultWebView;
        private readonly KeyValuePair<string, WebViewType> customWebView;

        /// <summary>
        /// The abstract name properties are read here in the base constructor, before any derived
        /// constructor runs. Overrides must not depend on derived state.
        /// </summary>
        public CustomWebViewPropertyPageViewModel()
        {
            this.OpenPluginMarketplace = new DelegateCommand(this.OpenPluginMarketplaceDialog);

            // Add the WebView items
            this.defaultWebView = new KeyValuePair<string, WebViewType>(string.Format(Resources.WebViewDefaultFormat, this.DefaultWebViewName), WebViewType.BuiltIn);
            this.customWebView = new KeyValuePair<string, WebViewType>(this.WebViewName, WebViewType.Custom);

            this.LoadItems(new[] { this.defaultWebView, this.customWebView });
        }

        /// <summary>
        /// Gets the description of the WebView type.
        /// </summary>
        public abstract string WebViewDescription { get; }

        /// <summary>
        /// Gets the name of the default WebView.
        /// </summary>
        protected abstract string DefaultWebViewName { get; }

        /// <summary>
        /// Gets the name of the custom WebView.
        /// </summary>
        protected abstract string WebViewName { get; }

        /// <summary>
        /// Gets the identifier of the WebView plugin.
        /// </summary>
        protected abstract string WebViewPluginIdentifier { get; }

        /// <summary>
        /// Gets the platform of the WebView.
        /// </summary>
        protected abstract string WebViewPlatform { get; }

        /// <summary>
        /// Gets the version of Cordova from which the WebView customization is supported.
        /// </summary>
        protected abstract Version CordovaSupportedVersion { get; }

        /// <summary>
        /// Gets the command that is triggered when the Get Plugins hyperlink is clicked.
        /// </summary>
        public DelegateCommand OpenPluginMarketplace { get; private set; }

        /// <summary>
        /// Gets or sets the dialog service.
        /// </summary>
        [Import]
        public IDialogService DialogService { get; set; }

        /// <summary>
        /// Gets or sets the plugin marketplace service used to load plugin info.
        /// </summary>
        [Import]
        public IPluginMarketplaceService PluginMarketplaceService { get; set; }

        /// <summary>
        /// Gets whether this WebView type is supported with the currently selected stack.
        /// </summary>
        public bool IsCustomWebViewSupported
        {
            get
            {
                return this.isCustomWebViewSupported;
            }

            set
            {
                if (this.isCustomWebViewSupported != value)
                {
                    this.isCustomWebViewSupported = value;
                    this.RaisePropertyChanged("IsCustomWebViewSupported");
                }
            }
        }

        public string WebViewMoreInformation
        {
            get
            {
                return string.Format(Resources.WebViewMoreInformationFormat, this.WebViewPlatform);
            }
        }

        /// <summary>
        /// No item is selected on load, so SetCurrentWebView alone decides the selection from the
        /// project state.
        /// </summary>
        protected override bool SelectFirstItemOnLoad
        {
            get { return false; }
        }

        public async void SaveProjectProperties()
        {
            await this.SwitchWebView();
        }

        protected override void OnSelectedItemChanged(EventArgs eventArgs)
        {
            base.OnSelectedItemChanged(eventArgs);

            // A forced reset to the built-in view writes the plugin removal straight away instead
            // of waiting for SaveProjectProperties.
            if (this.isSilentWebViewChange)
            {
                this.SwitchWebView();
            }
            else
            {
                // A user change only marks the page dirty, and only when it differs from what is
                // installed. Selecting the item that is already installed does not mark it.
                if (this.ShouldPerformWebViewSwitch())
                {
                    this.RaiseProjectPropertyChanged();
                }
            }
        }

        protected override void LoadProjectProperties()
        {
            // The selection is synced from the installed plugins before the support check, so that
            // an unsupported project that still has the plugin installed is switched back and the
            // plugin removed.
            this.SetCurrentWebView();
            this.CheckFrameworkVersionSupport();
            // Migration can change the framework version, and plugin edits made elsewhere change
            // CorePlugins, so the page re-checks support or re-syncs its selection when either
            // happens.
            if (this.ProjectMetadata.GetFramework() == ProjectFramework.Cordova)
            {
                // Observe when the project is migrated to check for version change
                this.AddEventSubscription(Observable.FromEventPattern<EventArgs<MigrationResult>>(
                    handler => { this.ProjectContext.Project.Migrated += handler; },
                    handler => { this.ProjectContext.Project.Migrated -= handler; }).Subscribe(
                        e => { this.CheckFrameworkVersionSupport(); }));

                // Observe when a custom webview plugin is installed/removed
                this.AddEventSubscription(Observable.FromEventPattern<MetadataPropertyChangedEventArgs>(
                    handler => { this.ProjectContext.Project.MetadataPropertyChanged += handler; },
                    handler => { this.ProjectContext.Project.MetadataPropertyChanged -= handler; })
                    .Where(e => e.EventArgs.PropertyName == "CorePlugins").Subscribe(
                            e => { this.SetCurrentWebView(); }));
            }
        }

        private void SetCurrentWebView()
        {
            // The selection mirrors the installed plugins. Assigning the item that is already
            // selected still goes through OnSelectedItemChanged, which does nothing because the
            // states agree.
            this.SelectedItem = this.IsCustomWebViewPluginInstalled()
                                    ? this.customWebView
                                    : this.defaultWebView;
        }

        /// <summary>
        /// Custom web views need a Cordova project at or above CordovaSupportedVersion. When that
        /// check fails, the selection is forced back to the built-in view through the silent path,
        /// so the plugin is removed.
        /// </summary>
        private void CheckFrameworkVersionSupport()
        {
            var isCordovaProject = this.ProjectMetadata.GetFramework() == ProjectFramework.Cordova;
            var isVersionSupported = this.ProjectMetadata.GetFrameworkVersion() >= this.CordovaSupportedVersion;
            this.IsCustomWebViewSupported = isCordovaProject && isVersionSupported;
            if (!this.IsCustomWebViewSupported)
            {
                // The flag has to be set before SelectedItem is assigned, because
                // OnSelectedItemChanged reads it during that assignment.
                this.isSilentWebViewChange = true;
                this.SelectedItem = this.defaultWebView;
                this.isSilentWebViewChange = false;
            }
        }

        /// <summary>
        /// Adds or removes the plugin so the installed state matches the selection, and does
        /// nothing when they already agree. Callers return before the returned task completes, so
        /// the metadata writes happen after the marketplace lookup completes.
        /// </summary>
        private async Task SwitchWebView()
        {
            if (this.ShouldPerformWebViewSwitch())
            {
                Action<List<string>> switchPlugins = null;
                if (this.ShouldInstall())
                {
                    var marketplacePlugins = await this.PluginMarketplaceService.GetPluginsAsync(ProjectFramework.Cordova, this.ProjectMetadata.GetFrameworkVersion());
                    // First throws if the marketplace list for this framework version has no entry
                    // with the plugin identifier.
                    var customWebViewPluginData = marketplacePlugins.First(item => item.Identifier == this.WebViewPluginIdentifier);
                    switchPlugins = plugins => plugins.Add(customWebViewPluginData.Identifier + "@" + customWebViewPluginData.DefaultVersion);
                }
                else
                {
                    // Matches by prefix, so an entry such as "id@version" is found. First throws
                    // if no entry in this configuration starts with the identifier.
                    switchPlugins = plugins => plugins.Remove(plugins.First(item => item.StartsWith(this.WebViewPluginIdentifier)));
                }

                // Check if we should only switch between the debug/release configuration or both
                // NOTE: This is an optimization to avoid unnecessary merge
                var debugCorePlugins = this.ProjectMetadata.GetProperty("CorePlugins", "Debug");
                var releaseCorePlugins = this.ProjectMetadata.GetProperty("CorePlugins", "Release");

                IEnumerable<string> configurations;
                // When Debug and Release hold the same plugin list, one write with the null
                // configuration updates both and avoids a merge. Otherwise each configuration is
                // edited on its own list.
                if (debugCorePlugins.Equals(releaseCorePlugins, StringComparison.OrdinalIgnoreCase))
                {
                    configurations = new string[] { null }; // Use null to indicate default value in SetInstallItems extension method
                }
                else
                {
                    configurations = BuildConfigurationConstants.Configurations;
                }

                foreach (var configuration in configurations)
                {
                    var installedPlugins = new List<string>(this.ProjectMetadata.GetInstalledPlugins(configuration));
                    switchPlugins(installedPlugins);
                    this.ProjectMetadata.SetInstalledPlugins(installedPlugins, configuration);
                }
            }
        }

        private bool ShouldPerformWebViewSwitch()
        {
            // True only when the selected item and the installed plugin disagree.
            return this.ShouldInstall() != this.IsCustomWebViewPluginInstalled();
        }

        private bool ShouldInstall()
        {
            return this.SelectedItem.Value == this.customWebView.Value;
        }

        private bool IsCustomWebViewPluginInstalled()
        {
            return this.ProjectMetadata.GetInstalledMarketplacePlugins().ContainsKey(this.WebViewPluginIdentifier);
        }

        private void OpenPluginMarketplaceDialog()
        {
            this.DialogService.ShowDialog<IPackageManager>(dialog =>
            {
                var packagesTabView = dialog.SelectTab("CordovaPluginMarketplace");
                if (packagesTabView != null)
                {
                    // The marketplace tab may be absent, so the plugin is preselected only when
                    // that tab was found.
                    packagesTabView.ViewModel.SelectItemAsync(this.WebViewPluginIdentifier);
                }
            });
        }
    }
}
