/*
 * A property page view model for Cordova plugins: it loads the project's plugin view models, shows
 * them as core and advanced lists, and writes enabled plugins and plugin variables back to the
 * project metadata. LoadProjectProperties subscribes to metadata and migration events and calls
 * ReloadPlugins, which starts a new load-completion task that every save awaits before writing. A
 * saving flag is shared between the save path and those subscriptions so that the metadata writes
 * made by a save do not trigger a reload. Commands open a plugin's integration dialog or variables
 * editor, its plugin XML through the abstract OpenPluginXmlCore, or the marketplace tab of the
 * package manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.Mobile.Services;
using Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration;
using Telerik.BlackDragon.Client.Modules.Cordova.Services;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Common.CordovaPlugins;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.DependencyVariables;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Modules.Cordova.ViewModels
{
public abstract class PluginsPropertyPageViewModelBase : Client.Mobile.Core.UI.ViewModels.PropertyPageViewModelBase, IMobilePropertyPageViewModel
{
    /// <summary>
    /// Case-insensitive names of metadata properties that trigger a reload; matched with Contains
    /// for single property changes and with Overlaps against the keys of a migration's migrated
    /// properties.
    /// </summary>
    private static readonly HashSet<string> updateOnPropertyNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "CorePlugins", "CordovaPluginVariables" };

    private ICordovaVersionsMetadata cordovaMetadata;
    private readonly DelegateCommand<ViewModelBase> openPluginSettingsCommand;
    private readonly DelegateCommand<ViewModelBase> openConfigurePluginCommand;
    private readonly DelegateCommand<PluginViewModel> openPluginXmlCommand;
    private readonly DelegateCommand<PluginViewModel> showPluginMarketplaceForPluginCommand;
    private readonly DelegateCommand showPluginMarketplaceCommand;

    private IEnumerable<PluginViewModel> plugins;
    private bool areCorePluginsSupported;
    /// <summary>
    /// True only while SaveProjectPropertiesAsync is writing, so the subscriptions set up in
    /// LoadProjectProperties ignore the change events caused by that save's own writes.
    /// </summary>
    private bool saving;
    /// <summary>
    /// Assigned only in ReloadPlugins, so LoadCompleteSuccessfully and saving need at least one
    /// ReloadPlugins call first; the result is true after a successful load and false after a
    /// failed one.
    /// </summary>
    private TaskCompletionSource<bool> loadCompleteSuccessfully;

    [Import]
    public IPluginViewModelProvider PluginViewModelProvider { get; set; }

    [Import]
    public IPluginsLoadService PluginsLoadService { get; set; }

    [Import]
    public IPluginVariablesEditorService PluginVariablesEditorService { get; set; }

    [Import]
    public IPluginIntegrationDialogServiceProvider PluginIntegrationDialogServiceProvider { get; set; }

    [Import]
    public ICordovaMetadataService CordovaMetadataService { get; set; }

    [Import]
    public IDialogService DialogService { get; set; }

    [Import]
    public ILogger Logger { get; set; }

    public DelegateCommand<ViewModelBase> OpenPluginSettingsCommand
    {
        get { return openPluginSettingsCommand; }
    }

    public DelegateCommand<ViewModelBase> OpenConfigurePluginCommand
    {
        get { return openConfigurePluginCommand; }
    }

    public DelegateCommand<PluginViewModel> OpenPluginXmlCommand
    {
        get { return openPluginXmlCommand; }
    }

    public DelegateCommand<PluginViewModel> ShowPluginMarketplaceForPluginCommand
    {
        get { return showPluginMarketplaceForPluginCommand; }
    }

    public DelegateCommand ShowPluginMarketplaceCommand
    {
        get { return showPluginMarketplaceCommand; }
    }

    public bool AreCorePluginsSupported
    {
        get { return areCorePluginsSupported; }
        set
        {
            if (areCorePluginsSupported != value)
            {
                areCorePluginsSupported = value;
                RaisePropertyChanged("AreCorePluginsSupported");
            }
        }
    }

    public IEnumerable<PluginViewModel> CorePlugins
    {
        // Filtered and sorted by name on every read rather than cached; an empty sequence is
        // returned when Plugins is null.
        get { return Plugins != null ? Plugins.Where(plugin => plugin.IsCorePlugin).OrderBy(plugin => plugin.Name) : Enumerable.Empty<PluginViewModel>(); }
    }

    public bool HasAdvancedPlugins
    {
        // Enumerates AdvancedPlugins again on each read.
        get { return this.AdvancedPlugins.Any(); }
    }

    public IEnumerable<PluginViewModel> AdvancedPlugins
    {
        get { return Plugins != null ? Plugins.Where(plugin => plugin.IsCorePlugin == false).OrderBy(plugin => plugin.Name) : Enumerable.Empty<PluginViewModel>(); }
    }

    public IEnumerable<PluginViewModel> Plugins
    {
        get { return plugins; }
        set
        {
            // Reference comparison, so only assigning a different sequence raises change
            // notifications for the three derived properties; no notification is raised for
            // Plugins itself.
            if (plugins != value)
            {
                plugins = value;
                RaisePropertyChanged(() => this.CorePlugins);
                RaisePropertyChanged(() => this.AdvancedPlugins);
                RaisePropertyChanged(() => this.HasAdvancedPlugins);
            }
        }
    }

    public Task<bool> LoadCompleteSuccessfully
    {
        get { return loadCompleteSuccessfully.Task; }
    }

    private Version FrameworkVersion
    {
        get { return this.ProjectMetadata.GetFrameworkVersion(); }
    }

    protected PluginsPropertyPageViewModelBase()
    {
        openPluginSettingsCommand = new DelegateCommand<ViewModelBase>(OpenPluginSettings);
        // Only this command has a can-execute predicate; OpenPluginSettings re-raises
        // CanExecuteChanged after showing its dialog.
        openConfigurePluginCommand = new DelegateCommand<ViewModelBase>(OpenConfigurePlugin, CanOpenConfugirePluginDialog);
        openPluginXmlCommand = new DelegateCommand<PluginViewModel>(OpenPluginXml);
        showPluginMarketplaceForPluginCommand = new DelegateCommand<PluginViewModel>(ShowPluginMarketplaceDialog);
        showPluginMarketplaceCommand = new DelegateCommand(ShowPluginMarketplaceDialog);
        // Starts empty so the derived lists and the save loops have a non-null sequence before the
        // first load.
        Plugins = Enumerable.Empty<PluginViewModel>();
    }

    public void SaveProjectProperties()
    {
        // The task is not awaited, so this returns before saving finishes and any exception stays
        // on the returned task.
        SaveProjectPropertiesAsync();
    }

    public async Task SaveProjectPropertiesAsync()
    {
        // If the latest load failed, nothing is written, so a failed load cannot replace the
        // stored plugins and variables with an empty or stale list.
        bool result = await this.loadCompleteSuccessfully.Task;

        if (result)
        {
            this.saving = true;

            try
            {
                this.SaveEnabledPlugins();
                this.SavePluginVariables();
            }
            finally
            {
                // Cleared in finally so a throwing write does not leave reloads suppressed for
                // good.
                this.saving = false;
            }
        }
    }

    private void SaveEnabledPlugins()
    {
        // When any plugin differs between build configurations, the installed list is reset and
        // written once per configuration; otherwise a single shared list is written with a null
        // configuration. For example, a plugin enabled only in Debug makes Debug and Release each
        // get their own list.
        if (this.HasDistinctSettings())
        {
            this.ProjectMetadata.ResetInstalledPlugins();

            foreach (var buildConfiguration in this.ProjectMetadata.GetConfigurations())
            {
                this.SaveEnabledPluginsCore(buildConfiguration);
            }
        }
        else
        {
            this.SaveEnabledPluginsCore();
        }
    }

    /// <summary>
    /// A null buildConfiguration selects the shared settings for both GetBuildConfiguration and
    /// SetInstalledPlugins; the list holds the ProjectKey of each plugin enabled in that
    /// configuration.
    /// </summary>
    private void SaveEnabledPluginsCore(string buildConfiguration = null)
    {
        var enabledPluginNames = new List<string>();

        foreach (var plugin in this.Plugins)
        {
            var configuration = plugin.GetBuildConfiguration(buildConfiguration);

            if (configuration.IsEnabled)
            {
                enabledPluginNames.Add(plugin.ProjectKey);
            }
        }

        this.ProjectMetadata.SetInstalledPlugins(enabledPluginNames, buildConfiguration);
    }

    private void SavePluginVariables()
    {
        if (this.HasDistinctVariables())
        {
            this.ProjectMetadata.ResetPluginVariables();

            foreach (var buildConfiguration in this.ProjectMetadata.GetConfigurations())
            {
                this.SavePluginVariablesCore(buildConfiguration);
            }
        }
        else
        {
            this.SavePluginVariablesCore();
        }
    }

    private void SavePluginVariablesCore(string buildConfiguration = null)
    {
        // Variables are keyed by plugin Identifier and variable name and gathered from every
        // plugin, whether or not it is enabled in that configuration.
        var cordovaPluginVariables = new DependencyProjectVariables();

        foreach (var plugin in this.Plugins)
        {
            var configuration = plugin.GetBuildConfiguration(buildConfiguration);

            foreach (var variable in configuration.Variables)
            {
                cordovaPluginVariables.SetValue(plugin.Identifier, variable.Name, variable.Value);
            }
        }

        this.ProjectMetadata.SetPluginVariables(cordovaPluginVariables, buildConfiguration);
    }

    private bool HasDistinctSettings()
    {
        return this.Plugins.Any(pluginViewModel => pluginViewModel.HasDistinctSettings());
    }

    private bool HasDistinctVariables()
    {
        return this.Plugins.Any(pluginViewModel => pluginViewModel.HasDistinctVariables());
    }

    public override void OnImportsSatisfied()
    {
        // Read before the base call; InvalidateAreCorePluginsSupported depends on this field being
        // set.
        cordovaMetadata = CordovaMetadataService.GetFrameworkMetadata();
        base.OnImportsSatisfied();
    }

    protected virtual Task ReloadPlugins()
    {
        // A new source for each reload, passed to LoadPlugins as a local so a load that finishes
        // late completes its own source while the field already points to the newest one.
        var loadCompleteSuccessfully = new TaskCompletionSource<bool>();
        this.loadCompleteSuccessfully = loadCompleteSuccessfully;

        this.InvalidateAreCorePluginsSupported();

        return this.LoadPlugins(loadCompleteSuccessfully);
    }

    private void InvalidateAreCorePluginsSupported()
    {
        // For example, a project framework of 3.5 against a minimum of 3.0 gives true; a lower
        // framework version gives false.
        this.AreCorePluginsSupported = this.FrameworkVersion >= cordovaMetadata.CorePluginsMinimumVersion;
    }

    protected override void LoadProjectProperties()
    {
        // listen for changes of the plugins and reload them
        var pluginPropertiesSubscription = Observable
            .FromEventPattern<MetadataPropertyChangedEventArgs>(
                eventHandler => this.ProjectMetadata.PropertyChanged += eventHandler,
                eventHandler => this.ProjectMetadata.PropertyChanged -= eventHandler)
            .Where(eventPattern => this.saving == false && updateOnPropertyNames.Contains(eventPattern.EventArgs.PropertyName))
            .Subscribe(eventPattern => this.OnPluginsChanged());

        // The subscription above reloads only when no save is running and one of the names in
        // updateOnPropertyNames changed.
        this.AddEventSubscription(pluginPropertiesSubscription);

        // listen also for migrations so plugins would be reloaded anytime the project is migrated
        var pluginMigrationSubscription = Observable
            .FromEventPattern<EventArgs<MigrationResult>>(
                eventHandler => this.ProjectContext.Project.Migrated += eventHandler,
                eventHandler => this.ProjectContext.Project.Migrated -= eventHandler)
            .Where(eventPattern => this.saving == false && updateOnPropertyNames.Overlaps(eventPattern.EventArgs.Value.MigratedProperties.Keys))
            .Subscribe(eventPattern => this.OnPluginsChanged());

        // Migrations reload only when no save is running and at least one migrated property key is
        // in updateOnPropertyNames.
        this.AddEventSubscription(pluginMigrationSubscription);

        // The first load runs after both subscriptions exist, so a change made during that load
        // still triggers a reload.
        this.ReloadPlugins();
    }

    /// <summary>
    /// Overridable hook called by both subscriptions; by default it just reloads.
    /// </summary>
    protected virtual void OnPluginsChanged()
    {
        this.ReloadPlugins();
    }

    private async Task LoadPlugins(TaskCompletionSource<bool> loadCompleteSuccessfully)
    {
        // The whole load runs as a busy action, so the page shows as busy until the plugins are
        // loaded and subscribed.
        await this.ExecuteBusyActionAsync(async () =>
        {
            try
            {
                FileSystemReference projectDirectory = this.ProjectContext.Project.FileSystemReference;
                this.Plugins = await this.PluginViewModelProvider.GetPluginsAsync(this.ProjectMetadata, projectDirectory);
                loadCompleteSuccessfully.SetResult(true);
            }
            catch (Exception exception)
            {
                // A failure is logged and reported through the source instead of being rethrown,
                // so callers awaiting the load see false.
                loadCompleteSuccessfully.SetResult(false);
                this.Logger.LogException(exception);
            }

            // Runs after both outcomes, attaching handlers to whatever sequence Plugins holds at
            // that moment.
            SubscribePluginEvents();
        });
    }

    /// <summary>
    /// Any property change on a build configuration or one of its variables is forwarded as a
    /// project property change of this page.
    /// </summary>
    private void SubscribePluginEvents()
    {
        foreach (PluginViewModel plugin in Plugins)
        {
            foreach (BuildConfigurationViewModel configuration in plugin.Configurations)
            {
                configuration.PropertyChanged += OnProjectPropertyChanged;
                foreach (VariableViewModel child in configuration.Variables)
                {
                    child.PropertyChanged += OnProjectPropertyChanged;
                }
            }
        }
    }

    private void OpenPluginSettings(ViewModelBase viewModel)
    {
        OpenPluginSettingsCore(viewModel, true);
        OpenConfigurePluginCommand.RaiseCanExecuteChanged();
    }

    private void OpenConfigurePlugin(ViewModelBase viewModel)
    {
        OpenPluginSettingsCore(viewModel, false);
    }

    /// <summary>
    /// Accepts either a plugin, which needs at least one enabled configuration, or a single build
    /// configuration, which must itself be enabled; any other view model opens nothing.
    /// </summary>
    private void OpenPluginSettingsCore(ViewModelBase viewModel, bool showIntegrationDialog)
    {
        var pluginViewModel = viewModel as PluginViewModel;
        if (pluginViewModel != null && pluginViewModel.HasConfigurationEnabled())
        {
            OpenPluginDialog(pluginViewModel, showIntegrationDialog);
        }

        var configurationViewModel = viewModel as BuildConfigurationViewModel;
        if (configurationViewModel != null && configurationViewModel.IsEnabled)
        {
            var plugin = configurationViewModel.Plugin;
            OpenPluginDialog(plugin, showIntegrationDialog);
        }
    }

    private void OpenPluginDialog(PluginViewModel pluginViewModel, bool showIntegrationDialog)
    {
        // The settings command (true) always goes to the integration dialog; the configure command
        // (false) opens the variables editor when the plugin has variables and falls back to the
        // integration dialog otherwise. If no dialog service is registered for the identifier,
        // nothing is shown.
        if (showIntegrationDialog || !pluginViewModel.HasPluginVariables())
        {
            IPluginIntegrationDialogService pluginDialogService;
            if (PluginIntegrationDialogServiceProvider.TryGetDialogService(pluginViewModel.Identifier, out pluginDialogService))
            {
                pluginDialogService.Show();
            }
        }
        else
        {
            PluginVariablesEditorService.EditPluginVariables(pluginViewModel);
        }
    }

    private void OpenPluginXml(PluginViewModel pluginViewModel)
    {
        // Plugin assets are loaded before the file at ConfigPath is opened; the returned task is
        // not awaited.
        ExecuteBusyActionAsync(async () =>
        {
            await PluginsLoadService.LoadPluginsAssets();

            this.OpenPluginXmlCore(pluginViewModel.ConfigPath);
        });
    }

    protected abstract void OpenPluginXmlCore(string fullFilePath);

    /// <summary>
    /// Enabled only for a plugin with at least one enabled configuration that also has variables or
    /// a registered integration dialog; for example, an enabled plugin with neither gives false.
    /// </summary>
    private bool CanOpenConfugirePluginDialog(ViewModelBase viewModelBase)
    {
        var pluginViewModel = viewModelBase as PluginViewModel;
        if (pluginViewModel != null)
        {
            var hasConfigurationEnabled = pluginViewModel.HasConfigurationEnabled();
            var hasPluginVariables = pluginViewModel.HasPluginVariables();

            IPluginIntegrationDialogService pluginDialogService;
            var hasDialogService = PluginIntegrationDialogServiceProvider.TryGetDialogService(pluginViewModel.Identifier, out pluginDialogService);

            if (hasConfigurationEnabled)
            {
                return hasPluginVariables || hasDialogService;
            }
            else
            {
                return false;
            }
        }

        return false;
    }

    private void ShowPluginMarketplaceDialog()
    {
        DialogService.ShowDialog<IPackageManager>(dialog => dialog.SelectTab("CordovaPluginMarketplace"));
    }

    private void ShowPluginMarketplaceDialog(PluginViewModel pluginViewModel)
    {
        DialogService.ShowDialog<IPackageManager>(dialog =>
        {
            // When the marketplace tab is not found, the dialog opens without selecting the
            // plugin; SelectItemAsync is not awaited.
            var tab = dialog.SelectTab("CordovaPluginMarketplace");
            if (tab != null)
            {
                tab.ViewModel.SelectItemAsync(pluginViewModel.Identifier);
            }
        });
    }

    /// <summary>
    /// Handler attached in SubscribePluginEvents, so changes in nested plugin view models mark the
    /// page's project properties as changed.
    /// </summary>
    private void OnProjectPropertyChanged(object sender, EventArgs args)
    {
        RaiseProjectPropertyChanged();
    }
}
}
