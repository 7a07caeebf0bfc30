/*
 * Backs a project property page that lists the dependencies declared in the current project's
 * package.json. LoadProjectProperties subscribes to the package JSON service's DependenciesChanged
 * event and then starts an initial load. Both paths end in LoadNpmPackagesAsync(model), which
 * publishes the parse error, the has-dependencies flag and the dependency view models inside a
 * busy action. The commands open the package manager dialog, or a variables editor whose accepted
 * edits are written back to package.json and whose cancellation restores the previous values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Modules.PackageManagement.Services;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.BlackDragon.Client.Modules.PackageManagement.ViewModels;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.UI.Commands;

namespace Telerik.BlackDragon.Client.Modules.NativeScript.ViewModels
{
    /// <summary>
    /// NonShared makes MEF create a separate instance for each import, so every page gets its own
    /// state and event subscription.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DependenciesPropertyPageViewModel : PropertyPageViewModelBase, IMobilePropertyPageViewModel
    {
        private bool hasDependencies;
        private string packageJsonErrorMessage;
        private IEnumerable<IDependencyViewModel> dependencies;

        [Import]
        public IDialogService DialogService { get; set; }

        [Import]
        public IDependencyViewModelProvider DependencyViewModelProvider { get; set; }

        [Import]
        public IPackageJsonService PackageJsonService { get; set; }

        public ICommand ShowPluginMarketplaceCommand { get; private set; }

        public ICommand ShowPluginMarketplaceForPackageCommand { get; private set; }

        public ICommand ShowPluginVariablesForPackageCommand { get; private set; }

        public IEnumerable<IDependencyViewModel> Dependencies
        {
            get
            {
                return dependencies;
            }
            set
            {
                // This is a reference comparison, so assigning a new sequence with the same items
                // still raises PropertyChanged.
                if (dependencies != value)
                {
                    dependencies = value;
                    this.RaisePropertyChanged(() => this.Dependencies);
                }
            }
        }

        public string PackageJsonErrorMessage
        {
            get
            {
                return packageJsonErrorMessage;
            }
            set
            {
                // String inequality compares text, so setting identical message text raises no
                // notification.
                if (packageJsonErrorMessage != value)
                {
                    this.packageJsonErrorMessage = value;
                    this.RaisePropertyChanged(() => this.PackageJsonErrorMessage);
                }
            }
        }

        public bool HasDependencies
        {
            get
            {
                return this.hasDependencies;
            }
            set
            {
                if (this.hasDependencies != value)
                {
                    this.hasDependencies = value;
                    this.RaisePropertyChanged(() => this.HasDependencies);
                }
            }
        }

        public DependenciesPropertyPageViewModel()
        {
            // Starts as an empty sequence so bindings see no null before the first load completes.
            this.Dependencies = Enumerable.Empty<IDependencyViewModel>();
            this.ShowPluginMarketplaceCommand = new DelegateCommand(this.ShowPluginMarketplaceDialog);
            this.ShowPluginMarketplaceForPackageCommand = new DelegateCommand<IDependencyViewModel>(this.ShowPluginMarketplaceDialog);
            this.ShowPluginVariablesForPackageCommand = new DelegateCommand<IDependencyViewModel>(async (viewModel) => await this.ShowPluginVariablesEditorDialogAsync(viewModel));
        }

        /// <summary>
        /// The subscription is made before the initial load is started, so a change raised while
        /// that load runs is still handled.
        /// </summary>
        protected override void LoadProjectProperties()
        {
            // Subscribe for update requests.
            var eventPattern = Observable.FromEventPattern<DependenciesChangedEventArgs>(eventHandler => PackageJsonService.DependenciesChanged += eventHandler,
             eventHandler => PackageJsonService.DependenciesChanged -= eventHandler);

            // Rx removes the event handler when this subscription is disposed, so handing it to
            // AddEventSubscription ties the handler's lifetime to that registration.
            AddEventSubscription(eventPattern.Subscribe(c => OnDependenciesChanged(c.EventArgs)));

            // Load the packages at initialization.
            this.LoadNpmPackagesAsync();
        }

        private void OnDependenciesChanged(DependenciesChangedEventArgs e)
        {
            // The event fires for any project, and only the project in this page's context
            // reloads. The model carried by the event is used rather than being read again.
            if (this.ProjectContext.Project == e.Project)
            {
                this.LoadNpmPackagesAsync(e.PackageJsonModel);
            }
        }

        private async Task LoadNpmPackagesAsync()
        {
            // The initial load has no event model, so it fetches the current one before taking the
            // shared path.
            var packageJsonModel = await this.PackageJsonService.GetPackageJsonModelAsync(this.ProjectContext.Project);
            await this.LoadNpmPackagesAsync(packageJsonModel);
        }

        private async Task LoadNpmPackagesAsync(IPackageJsonModel packageJsonModel)
        {
            await this.ExecuteBusyActionAsync(async () =>
            {
                // The message and flag are set before the awaited provider call, so they can
                // change while the list still shows earlier items. The flag is taken from the raw
                // package.json dependencies, not from the produced view models.
                this.PackageJsonErrorMessage = packageJsonModel.ErrorMessage;
                this.HasDependencies = packageJsonModel.Contents.Dependencies.Any();

                this.Dependencies = await this.DependencyViewModelProvider.GetDependencyViewModelsAsync(packageJsonModel);
            });
        }

        private void ShowPluginMarketplaceDialog()
        {
            this.DialogService.ShowDialog<IPackageManager>((dialog) =>
            {
                dialog.SelectTab("NativeScriptPluginMarketplace");
            });
        }

        /// <summary>
        /// The tab is chosen by runtime type, and the marketplace type is tested first. Any other
        /// type opens the dialog with no tab selected, because tabIdentifier stays null.
        /// </summary>
        private void ShowPluginMarketplaceDialog(IDependencyViewModel dependencyViewModel)
        {
            string tabIdentifier = null;
            if (dependencyViewModel is NativeScriptMarketplacePluginViewModel)
            {
                tabIdentifier = "NativeScriptPluginMarketplace";
            }
            else if (dependencyViewModel is NpmPackageViewModel)
            {
                tabIdentifier = "NPMPackages";
            }

            this.DialogService.ShowDialog<IPackageManager>((dialog) =>
            {
                if (tabIdentifier != null)
                {
                    dialog.SelectTab(tabIdentifier);
                }
            });
        }

        private async Task ShowPluginVariablesEditorDialogAsync(IDependencyViewModel viewModel)
        {
            // Each variable is copied before the dialog edits the view model in place, and this
            // copy is what gets restored on cancel.
            var oldVariables = viewModel.Variables.Select(item => new VariableViewModel(item.Name, item.Value)).ToArray();

            var dialogResult = await this.DialogService.ShowDialogAsync<INpmPluginVariablesDialog>((dialog) =>
            {
                dialog.Initialize(viewModel);
            });

            // Only an explicit true saves. For a save, a fresh package.json model is fetched and
            // the edited variables are written under the dependency's name.
            if (dialogResult == true)
            {
                var packageJsonModel = await this.PackageJsonService.GetPackageJsonModelAsync(this.ProjectContext.Project);
                await packageJsonModel.UpdateNativeScriptVariablesAsync(viewModel.Name, viewModel.Variables);
            }
            else
            {
                // Restore old variable values
                viewModel.Variables = oldVariables;
            }
        }
    }
}
