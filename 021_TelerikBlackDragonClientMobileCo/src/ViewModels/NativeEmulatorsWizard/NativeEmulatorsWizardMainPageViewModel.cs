/*
 * Runs the native-emulator wizard page: the user picks a platform and navigates on with a build
 * request for it. The imported platform items are loaded, and the page listens on each one for
 * changes to ReadyToSubmit. The selected item's own SubmitCommand is exposed, and navigation is
 * blocked until an emulator item reports it is ready. The deployment context arrives through a
 * registration callback, and navigation needs it to build the request.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
using Telerik.BlackDragon.Client.Mobile.Deployment;
using Telerik.BlackDragon.Client.Mobile.Extensions;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.NativeEmulatorsWizard
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NativeEmulatorsWizardMainPageViewModel : WizardPlatformViewModelBase
    {
        DelegateCommand submitCommand;
        /// <summary>
        /// Stays null until the context provider reports a registered context;
        /// OnNavigationRequested dereferences it.
        /// </summary>
        IDeploymentContext deploymentContext;

        [Import]
        public IContextProvider<IDeploymentContext> DeploymentContextProvider
        {
            get;
            set;
        }

        /// <summary>
        /// Hides the base property only to attach the "NativeEmulatorsWizardPageItem" contract,
        /// filling the base class's itemImports.
        /// </summary>
        [ImportMany("NativeEmulatorsWizardPageItem", typeof(IPlatformItemViewModel), AllowRecomposition = true)]
        public new ICollection<Lazy<IPlatformItemViewModel, IDictionary<string, object>>> ItemImports
        {
            get
            {
                return base.itemImports;
            }
        }

        public DelegateCommand SubmitCommand
        {
            get
            {
                return this.submitCommand;
            }
            set
            {
                if (this.submitCommand != value)
                {
                    this.submitCommand = value;
                    this.RaisePropertyChanged(() => this.SubmitCommand);
                }
            }
        }

        public string ConfigurationHelpPageKey => "NativeEmulatorsWizardPage";

        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();

            var items = this.GetItemsToImport();
            this.LoadItemsAsync(items);

            // Handlers attach only to items present in Items when this line runs.
            this.SubscribeForIsReadyToSubmitChanged();

            this.DeploymentContextProvider.SubscribeForContextRegistered(context => this.deploymentContext = context);
        }

        /// <summary>
        /// For a selected native-emulator item the base rule must hold and ReadyToSubmit must be
        /// true. Any other selection, or none, uses the base rule alone.
        /// </summary>
        protected override bool CanNavigateTo()
        {
            if (this.SelectedItem != null)
            {
                var nativeEmulatorViewModel = this.SelectedItem.PlatformItemViewModel as IPlatformNativeEmulatorViewModelItem;

                if (nativeEmulatorViewModel != null)
                {
                    return base.CanNavigateTo() && nativeEmulatorViewModel.ReadyToSubmit;
                }
            }

            return base.CanNavigateTo();
        }

        protected override void OnStateChanged()
        {
            // Reset first so that selecting a non-emulator item, or clearing the selection, leaves
            // no stale command from the previous item.
            this.SubmitCommand = null;

            if (this.SelectedItem != null)
            {
                var nativeEmulatorViewModel = this.SelectedItem.PlatformItemViewModel as IPlatformNativeEmulatorViewModelItem;

                if (nativeEmulatorViewModel != null)
                {
                    this.SubmitCommand = nativeEmulatorViewModel.SubmitCommand;
                }
            }

            base.OnStateChanged();

            // Bindings re-read NavigateToCommand because its availability in CanNavigateTo depends
            // on ReadyToSubmit, which can change without a selection change.
            base.RaisePropertyChanged(() => this.NavigateToCommand);
        }

        private void SubscribeForIsReadyToSubmitChanged()
        {
            foreach (var item in this.Items)
            {
                item.PlatformItemViewModel.PropertyChanged += this.OnViewModelPropertyChanged;
            }
        }

        /// <summary>
        /// Only ReadyToSubmit changes from native-emulator items refresh the state; all other
        /// notifications are ignored.
        /// </summary>
        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var iViewModel = sender as IPlatformNativeEmulatorViewModelItem;

            if (this.IsReadyToSubmitPropertyChanged(iViewModel, e.PropertyName))
            {
                this.OnStateChanged();
            }
        }

        private bool IsReadyToSubmitPropertyChanged(IPlatformNativeEmulatorViewModelItem viewModel, string changedPropertyName)
        {
            // A null or empty PropertyName, conventionally meaning all properties changed, does
            // not match and is ignored. So is a sender that is not an emulator item.
            return viewModel != null && String.Equals(changedPropertyName, PropertySupport.ExtractPropertyName(() => viewModel.ReadyToSubmit));
        }

        protected override void OnNavigationRequested()
        {
            // Requires a registered deployment context and a non-null SelectedItem. The request is
            // built with no platforms, and the selected platform's application identifier is
            // stored under "AppId", overwriting any existing value.
            var buildRequestData = this.deploymentContext.CreateBuildRequest(new DevicePlatform[0]);
            buildRequestData.Properties["AppId"] = this.deploymentContext.GetApplicationIdentifier(this.SelectedItem.PlatformStateViewModel.Platform);
            // Passes null as the target name and hands over the build request as the navigation
            // data.
            base.RaiseNavigationRequested(null, buildRequestData);
        }
    }
}
