/*
 * Backs the wizard page where a plugin's boolean variables are set for one project. Navigation
 * passes a project key, the service's default variables for that key are loaded and passed to
 * Configure at once, and one row is built for each simple configurable variable. Each row's Value
 * change is written straight into the loaded variables object. The apply command passes that same
 * object to Configure again and sets the dialog result to true, so the loaded object is the state
 * shared by loading, editing and applying.
 */
namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration.ViewModels
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Client.UI.Commands;
    using Telerik.BlackDragon.Client.UI.ViewModels;
    using Telerik.BlackDragon.Client.UI.Wizard;
    using Telerik.BlackDragon.Common.Data.DependencyVariables;

    public class PluginIntegrationConfigureVariablesPageViewModel : ViewModelBase, INavigationViewModel
    {
        private readonly IPluginIntegrationService pluginIntegrationService;
        /// <summary>
        /// Set during loading and mutated in place by row edits, so it must be loaded before
        /// ApplyVariables or any row handler can use it.
        /// </summary>
        private IDependencyVariables pluginVariables;
        private string projectKey;

        public PluginIntegrationConfigureVariablesPageViewModel(IPluginIntegrationService pluginIntegrationService)
        {
            this.pluginIntegrationService = pluginIntegrationService;
            this.Variables = new ObservableCollection<VariableViewModel>();

            this.ApplyVariablesCommand = new DelegateCommand(this.ApplyVariables);
        }

        public DelegateCommand ApplyVariablesCommand { get; private set; }

        public ObservableCollection<VariableViewModel> Variables { get; private set; }

        private bool? dialogResultOnClose;

        /// <summary>
        /// Raises a change only when the value differs; within this class only ApplyVariables sets
        /// it, to true.
        /// </summary>
        public bool? DialogResultOnClose
        {
            get
            {
                return this.dialogResultOnClose;
            }

            set
            {
                if (this.dialogResultOnClose != value)
                {
                    this.dialogResultOnClose = value;
                    this.RaisePropertyChanged("DialogResultOnClose");
                }
            }
        }

        public string ConfigureTitle
        {
            get { return this.pluginIntegrationService.ConfigureTitle; }
        }

        /// <summary>
        /// The navigation data is read as the project key, and anything that is not a string
        /// reaches the loader as null.
        /// </summary>
        public async void OnNavigating(object data)
        {
            // OnNavigating returns before the variables load; an exception from the load is
            // rethrown on the caller's context once the awaited task completes.
            await this.InitializeVariablesAsync(data as string);
        }

        private async Task InitializeVariablesAsync(string projectKey)
        {
            this.projectKey = projectKey;
            // The variables are stored before any row is created, so every row handler subscribed
            // below finds them already set.
            this.pluginVariables = await this.pluginIntegrationService.GetDefaultVariablesAsync(this.projectKey);

            // The defaults go to Configure before the user edits anything.
            this.SetVariables(this.pluginVariables);

            var configurableVariables = this.pluginIntegrationService.GetSimpleConfigurableVariables();

            // Each value must be boolean text such as "true" or "False", because bool.Parse throws
            // on anything else; the rows are appended to the existing collection.
            var variableViewModels = configurableVariables.Data.Select(this.CreateVariableViewModel);
            this.Variables.AddRange(variableViewModels);
        }

        private void ApplyVariables()
        {
            // With nothing loaded yet, there is nothing to apply, and the dialog result keeps its
            // previous value.
            if (this.pluginVariables == null)
            {
                return;
            }
            this.SetVariables(this.pluginVariables);
            this.DialogResultOnClose = true;
        }

        private void SetVariables(IDependencyVariables cordovaPluginVariables)
        {
            this.pluginIntegrationService.Configure(cordovaPluginVariables);
        }

        private VariableViewModel CreateVariableViewModel(KeyValuePair<string, string> variable)
        {
            var viewModel = new VariableViewModel
            {
                Name = variable.Key,
                Value = bool.Parse(variable.Value),
                Description = this.pluginIntegrationService.GetVariableDescription(variable.Key)
            };

            // This subscription ties every row to the shared variables object, so a checkbox edit
            // updates that object immediately.
            viewModel.PropertyChanged += this.OnViewModelPropertyChanged;

            return viewModel;
        }

        private void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var viewModel = (VariableViewModel)sender;

            // Only Value changes are written back, stored as a bool under the row's name; changes
            // to Description are ignored.
            if (e.PropertyName == PropertySupport.ExtractPropertyName(() => viewModel.Value))
            {
                this.pluginVariables.SetValue(viewModel.Name, viewModel.Value);
            }
        }

        /// <summary>
        /// One configurable variable, shown as a named boolean with a description taken from the
        /// service.
        /// </summary>
        public class VariableViewModel : NameValueViewModelBase<string, bool>
        {
            private string description;

            public string Description
            {
                get
                {
                    return this.description;
                }

                set
                {
                    if (this.description != value)
                    {
                        this.description = value;
                        this.RaisePropertyChanged("Description");
                    }
                }
            }
        }
    }
}
