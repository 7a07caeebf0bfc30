/*
 * Tracks one plugin's settings across a project's build configurations and keeps a three-state
 * enabled flag in step with them. Configurations are added only through CreateBuildConfiguration,
 * which wires up listeners. A named configuration reports IsEnabled changes, and the flag is then
 * recomputed from the custom configurations: true when all are enabled, false when all are
 * disabled, null when they differ. Setting the flag to true or false pushes that value to every
 * configuration, while null leaves them untouched. A value change on a variable of an unnamed
 * configuration is copied to the same-named variable of every configuration.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.Modules.PackageManagement.ViewModels;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Modules.Cordova.ViewModels
{
    public class PluginViewModel : PluginViewModelBase<IPluginData>
    {
        #region Fields

        private readonly string projectKey;
        private readonly string configPath;
        private readonly bool hasUpdate;
        private readonly bool isCorePlugin;
        /// <summary>
        /// Held as a list so CreateBuildConfiguration can add to it, but exposed only as
        /// IEnumerable, so callers cannot add configurations without the listeners.
        /// </summary>
        private readonly ICollection<BuildConfigurationViewModel> configurations;
        /// <summary>
        /// Null means the custom configurations disagree: some are enabled and some are not.
        /// </summary>
        private bool? isEnabled;

        #endregion

        #region Properties

        public string ProjectKey
        {
            get { return projectKey; }
        }

        public string ConfigPath
        {
            get { return configPath; }
        }

        public bool HasUpdate
        {
            get { return hasUpdate; }
        }

        public bool IsCorePlugin
        {
            get { return isCorePlugin; }
        }

        public IEnumerable<BuildConfigurationViewModel> Configurations
        {
            get { return configurations; }
        }

        public bool? IsEnabled
        {
            get { return isEnabled; }
            set
            {
                // Skipping equal values avoids a redundant notification and avoids pushing the
                // same state to every configuration again.
                if (isEnabled != value)
                {
                    isEnabled = value;
                    this.RaisePropertyChanged(() => IsEnabled);

                    // Runs after the notification. Null leaves configurations alone, so a mixed
                    // state never overwrites individual settings.
                    UpdateBuildConfigurations();
                }
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Used when there is no config path and the plugin is not a core plugin.
        /// </summary>
        public PluginViewModel(IPluginData pluginData, string projectKey, bool hasUpdate)
            : this(pluginData, projectKey, null, false, hasUpdate)
        {
        }

        public PluginViewModel(IPluginData pluginData, string projectKey, string configPath, bool isCorePlugin = false, bool hasUpdate = false)
            : base(pluginData)
        {
            this.projectKey = projectKey;
            this.configPath = configPath;
            this.isCorePlugin = isCorePlugin;
            this.hasUpdate = hasUpdate;
            this.configurations = new List<BuildConfigurationViewModel>();
        }
        #endregion
        #region Methods

        public bool HasConfigurationEnabled()
        {
            return Configurations.Any(configuration => configuration.IsEnabled);
        }

        public bool HasPluginVariables()
        {
            return Configurations.Any(configuration => configuration.Variables.Any());
        }

        /// <summary>
        /// True when any custom configuration's enabled state differs from the default
        /// configuration's. Throws InvalidOperationException if there is no non-custom
        /// configuration, because GetDefaultConfiguration uses First.
        /// </summary>
        public bool HasDistinctSettings()
        {
            var defaultConfiguration = GetDefaultConfiguration();
            var customConfigurations = GetCustomConfigurations();

            return customConfigurations.Any(customConfiguration => customConfiguration.IsEnabled != defaultConfiguration.IsEnabled);
        }

        /// <summary>
        /// Only the default configuration's variables are checked, so a variable that exists only
        /// in a custom configuration does not count as a difference.
        /// </summary>
        public bool HasDistinctVariables()
        {
            var defaultConfiguration = GetDefaultConfiguration();
            var customConfigurations = GetCustomConfigurations();

            foreach (var variable in defaultConfiguration.Variables)
            {
                foreach (var customConfiguration in customConfigurations)
                {
                    // A custom configuration that lacks a variable of the default one counts as a
                    // difference.
                    var customVariable = customConfiguration.GetPluginVariable(variable.Name);
                    if (customVariable == null || customVariable.Value != variable.Value)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private BuildConfigurationViewModel GetDefaultConfiguration()
        {
            // First rather than FirstOrDefault: callers rely on a non-custom configuration
            // existing and fail loudly otherwise.
            return Configurations.First(configuration => !configuration.IsCustom);
        }

        private IEnumerable<BuildConfigurationViewModel> GetCustomConfigurations()
        {
            return Configurations.Where(configuration => configuration.IsCustom);
        }

        public BuildConfigurationViewModel GetBuildConfiguration(string name)
        {
            return Configurations.FirstOrDefault(configuration => configuration.Name == name);
        }

        public BuildConfigurationViewModel CreateBuildConfiguration(string name)
        {
            var configuration = new BuildConfigurationViewModel(name, this);
            // A configuration with a null or empty name gets listeners on the variables it has at
            // creation. Any other configuration gets a listener on its own property changes
            // instead.
            if (string.IsNullOrEmpty(name))
            {
                foreach (var variable in configuration.Variables)
                {
                    variable.PropertyChanged += OnVariablePropertyChanged;
                }
            }
            else
            {
                configuration.PropertyChanged += OnConfigurationPropertyChanged;
            }
            configurations.Add(configuration);

            // Recomputes the flag after each addition. For example, adding the first configuration
            // when there are no custom ones makes All over an empty sequence true, so IsEnabled
            // becomes true and is pushed to that configuration.
            UpdateEnabledState();

            return configuration;
        }

        private void UpdateEnabledState()
        {
            if (ShouldEnablePlugin())
            {
                IsEnabled = true;
            }
            else if (ShouldDisablePlugin())
            {
                IsEnabled = false;
            }
            else
            {
                IsEnabled = null;
            }
        }

        private bool ShouldEnablePlugin()
        {
            // Non-custom configurations are ignored. With no custom configurations this returns
            // true, so the plugin counts as enabled.
            return Configurations.Where(configuration => configuration.IsCustom)
                .All(configuration => configuration.IsEnabled);
        }

        private bool ShouldDisablePlugin()
        {
            // Checked only after ShouldEnablePlugin fails. Because of that order, an empty custom
            // set yields true rather than false.
            return Configurations.Where(configuration => configuration.IsCustom)
                .All(configuration => !configuration.IsEnabled);
        }

        private void UpdateBuildConfigurations()
        {
            if (IsEnabled.HasValue)
            {
                var isPluginEnabled = IsEnabled.Value;
                foreach (var configuration in Configurations)
                {
                    configuration.IsEnabled = isPluginEnabled;
                }
            }
        }

        /// <summary>
        /// Configurations without a variable of this name are skipped rather than given one.
        /// </summary>
        private void UpdatePluginVariables(string name, string value)
        {
            foreach (var configuration in Configurations)
            {
                var variable = configuration.GetPluginVariable(name);
                if (variable != null)
                {
                    variable.Value = value;
                }
            }
        }
        #endregion

        #region Event Handlers

        private void OnConfigurationPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs eventArgs)
        {
            var configuration = (BuildConfigurationViewModel)sender;
            // Only IsEnabled changes affect the plugin flag. Other property changes on the
            // configuration are ignored.
            if (eventArgs.IsPropertyChanged(() => configuration.IsEnabled))
            {
                UpdateEnabledState();
            }
        }

        private void OnVariablePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs eventArgs)
        {
            var variable = (VariableViewModel)sender;
            // Changes to properties other than Value are not propagated.
            if (eventArgs.IsPropertyChanged(() => variable.Value))
            {
                UpdatePluginVariables(variable.Name, variable.Value);
            }
        }

        #endregion
    }
}
