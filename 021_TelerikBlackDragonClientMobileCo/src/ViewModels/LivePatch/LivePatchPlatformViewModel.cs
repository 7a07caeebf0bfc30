/*
 * Runs the LivePatch wizard page where the user picks platforms and marks a patch as mandatory.
 * Once imports are satisfied it prepares the selection collection, drops the busy indicator after
 * half a second and loads the imported platform items. Navigation is allowed only while at least
 * one platform is selected. Navigating first enables LivePatch for the project through
 * ILivePatchService. Only after that succeeds does it move to the "PublishWizardLivePatch" page
 * with a PatchData holding the selected platforms and the mandatory flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile.Core.Services;
using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
using Telerik.BlackDragon.Client.Mobile.Deployment;
using Telerik.BlackDragon.Client.Mobile.Extensions;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.UI.Wizard;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.LivePatch
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class LivePatchPlatformViewModel : WizardPlatformViewModelBase, IPartImportsSatisfiedNotification
    {
        [Import]
        public IContextProvider<IDeploymentContext> DeploymentContextProvider
        {
            get;
            set;
        }

        [Import]
        public ILivePatchService LivePatchService
        {
            get;
            set;
        }

        /// <summary>
        /// Selected platform adapters; it is created in OnImportsSatisfied, and every add or remove
        /// re-queries whether NavigateToCommand can execute.
        /// </summary>
        ObservableCollection<PlatformItemViewModelAdapter> selectedItems;

        public IEnumerable<PlatformItemViewModelAdapter> SelectedItems => this.selectedItems;

        /// <summary>
        /// Hides the base property only to attach this page's import contract; parts exported as
        /// "LivePatchPageItem" are added to the base class's itemImports collection, which
        /// GetItemsToImport later reads.
        /// </summary>
        [ImportMany("LivePatchPageItem", typeof(IPlatformItemViewModel), AllowRecomposition = true)]
        public new ICollection<Lazy<IPlatformItemViewModel, IDictionary<string, object>>> ItemImports
        {
            get
            {
                return base.itemImports;
            }
        }

        /// <summary>
        /// Copied into PatchData.IsMandatory when navigation succeeds; the setter raises
        /// PropertyChanged only on a real change.
        /// </summary>
        bool isLivePatchMandatory;

        public bool IsLivePatchMandatory
        {
            get
            {
                return this.isLivePatchMandatory;
            }

            set
            {
                if (this.isLivePatchMandatory != value)
                {
                    this.isLivePatchMandatory = value;
                    this.RaisePropertyChanged(() => this.IsLivePatchMandatory);
                }
            }
        }

        /// <summary>
        /// True when custom configurations exist and two or more of them resolve to the same
        /// application identifier. For example, Debug and Release both mapping to one identifier
        /// form a group of 2, giving true. Without custom configurations the result is always
        /// false.
        /// </summary>
        public bool UsesSameApplicationIdentifier
        {
            get
            {
                var projectMetaData = this.DeploymentContextProvider.Context.ProjectMetadata;
                if (projectMetaData.HasCustomConfigurations())
                {
                    return projectMetaData
                        .Configurations
                        .GroupBy(configuration => projectMetaData.GetApplicationIdentifier(configuration))
                        .Any(group => group.Count() > 1);
                }

                return false;
            }
        }

        public string ConfigurationHelpPageKey => "PublishAppManagerLiveSyncWizardPage";

        public override void OnImportsSatisfied()
        {
            // CanNavigateTo calls Any on this collection, which throws on null, so it must exist
            // before navigation state is evaluated.
            this.selectedItems = new ObservableCollection<PlatformItemViewModelAdapter>();
            this.selectedItems.CollectionChanged += (_, __) =>
            {
                this.NavigateToCommand.RaiseCanExecuteChanged();
            };

            // Clears the busy indication once, after 0.5 seconds, independent of when item loading
            // finishes.
            Observable
                .Timer(TimeSpan.FromSeconds(0.5))
                .Subscribe(_ =>
                {
                    this.ClearBusyIndication();
                });

            base.OnImportsSatisfied();

            var items = this.GetItemsToImport();
            this.LoadItemsAsync(items);
        }

        protected override void OnNavigationRequested()
        {
            this.IsPendingNavigation = true;
            // On success the busy indication is not cleared here. It stays up while the next page
            // is reached, and only the failure branch below clears it.
            this.SetBusyIndication("Enabling LivePatch...");

            var project = this.DeploymentContextProvider.Context.Project;

            this.LivePatchService
                .EnableLivePatchAsync(project, this.DeploymentContextProvider.Context.GetConfigurationOrDefault("Release"))
                .ContinueWith(
                    task =>
                    {
                        this.IsPendingNavigation = false;

                        if (task.HasCompletedSuccessfully())
                        {
                            this.OnLivePatchPluginEnabled();

                            base.RaiseNavigationRequested("PublishWizardLivePatch", new PatchData
                                {
                                    Platforms = SelectedItems.Select(x => x.PlatformStateViewModel.Platform),
                                    IsMandatory = this.IsLivePatchMandatory
                                });
                        }
                        else
                        {
                            // A cancelled task skips logging but still clears the busy indication.
                            if (task.IsFaulted)
                            {
                                this.Logger.LogException(task.Exception);
                            }

                            this.ClearBusyIndication();
                        }
                    },
                    TaskScheduler.FromCurrentSynchronizationContext());
        }

        protected override bool CanNavigateTo()
        {
            return SelectedItems.Any();
        }

        /// <summary>
        /// Extension point that runs after LivePatch is enabled and before navigation; empty by
        /// default.
        /// </summary>
        protected virtual void OnLivePatchPluginEnabled()
        {
        }
    }
}
