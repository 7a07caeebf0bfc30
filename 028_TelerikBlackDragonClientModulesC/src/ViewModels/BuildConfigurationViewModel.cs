/*
 * Wraps a plugin view model as a build configuration with an optional name, an enabled flag that
 * raises change notification, and one VariableViewModel for each variable name listed in the
 * plugin data. The variables are created once in the constructor and later found by name through
 * GetPluginVariable.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;

using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.UI.ViewModels;

#endregion

namespace Telerik.BlackDragon.Client.Modules.Cordova.ViewModels
{
    public class BuildConfigurationViewModel : ViewModelBase
    {
        #region Fields

        private readonly string name;
        private readonly PluginViewModel plugin;
        private readonly IEnumerable<VariableViewModel> variables;
        private bool isEnabled;

        #endregion

        #region Properties

        public string Name
        {
            get { return this.name; }
        }

        public PluginViewModel Plugin
        {
            get { return this.plugin; }
        }

        public IEnumerable<VariableViewModel> Variables
        {
            get { return this.variables; }
        }

        /// <summary>
        /// A null or empty name gives false, so ("", plugin) is not custom while ("Debug", plugin)
        /// is.
        /// </summary>
        public bool IsCustom
        {
            get { return !string.IsNullOrEmpty(this.name); }
        }

        public bool IsEnabled
        {
            get { return this.isEnabled; }

            set
            {
                // Notification fires only on a real change, so assigning the current value again
                // raises nothing.
                if (this.isEnabled != value)
                {
                    this.isEnabled = value;
                    this.RaisePropertyChanged("IsEnabled");
                }
            }
        }

        #endregion

        #region Constructors

        public BuildConfigurationViewModel(string name, PluginViewModel plugin)
        {
            this.name = name;
            this.plugin = plugin;

            // This must follow the plugin assignment, because CreatePluginVariables reads it
            // through Plugin, and a null plugin makes the call throw.
            this.variables = this.CreatePluginVariables();
        }

        #endregion

        #region Methods

        /// <summary>
        /// ToArray builds the list once, so every enumeration of Variables returns the same
        /// VariableViewModel instances instead of new ones.
        /// </summary>
        private IEnumerable<VariableViewModel> CreatePluginVariables()
        {
            return this.Plugin
                       .Data
                       .Variables
                       .Select(name => new VariableViewModel(name))
                       .ToArray();
        }

        /// <summary>
        /// The comparison is an exact, case-sensitive match, and the first match wins. When no
        /// variable matches, the result is the type's default value.
        /// </summary>
        public VariableViewModel GetPluginVariable(string name)
        {
            return this.Variables
                       .FirstOrDefault(variable => variable.Name == name);
        }

        #endregion
    }
}
