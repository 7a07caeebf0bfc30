/*
 * Drives the iOS code-signing page of the build wizard. Once MEF has set the imports, it reads the
 * app identifier from the deployment context, sets up the deployment helper and shows that
 * helper's signing options view. It validates code signing then and again each time the helper
 * raises CanDeployChanged. The navigate command is enabled only while the latest validation
 * succeeded. Running it configures the BuildRequestData that OnNavigating received earlier,
 * records the selected provision type, and raises NavigationRequested toward
 * "BuildWizardiOSBuildPage", so OnNavigating must run before the command does.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.BlackDragon.Client.Extensions;
using Telerik.BlackDragon.Client.Mobile.Deployment;
using Telerik.BlackDragon.Client.Mobile.Extensions;
using Telerik.BlackDragon.Client.Mobile.iOS;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Client.UI.Wizard;
using Telerik.BlackDragon.Common.Collections;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Client.Mobile.ViewModels
{
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class iOSCodesigningPageViewModel : ItemSelectionViewModel<Client.Mobile.iOS.Provision>, IPartImportsSatisfiedNotification, INavigationEventSource, INavigationViewModel
	{
		/// <summary>
		/// Passed to GetApplicationIdentifier so the identifier shown and validated is the iOS one.
		/// </summary>
		private const DevicePlatform Platform = DevicePlatform.iOS;

		private readonly DelegateCommand navigateToBuildPageCommand;

		private string applicationIdentifier;
		private bool isAppIdentifierMismatch;
		/// <summary>
		/// Backs the command's can-execute check rather than binding directly, which is why the
		/// property is private.
		/// </summary>
		private bool isCodeSigningValid;
		private object codesigningView;

		private BuildRequestData buildRequestData;

		public event EventHandler<NavigationEventArgs> NavigationRequested;

		[Import]
		public Client.Mobile.iOS.Deployment.iOSDeploymentHelper iOSDeploymentHelper { get; set; }

		[Import]
		public IContextProvider<Client.Mobile.Deployment.IDeploymentContext> DeploymentContextProvider { get; set; }

		public object CodesigningView
		{
			get
			{
				return this.codesigningView;
			}

			set
			{
				if (this.codesigningView != value)
				{
					this.codesigningView = value;
					RaisePropertyChanged("CodesigningView");
				}
			}
		}

		public string ApplicationIdentifier
		{
			get
			{
				return this.applicationIdentifier;
			}

			set
			{
				if (this.applicationIdentifier != value)
				{
					this.applicationIdentifier = value;
					RaisePropertyChanged("ApplicationIdentifier");
				}
			}
		}

		public bool IsAppIdentifierMismatch
		{
			get
			{
				return this.isAppIdentifierMismatch;
			}

			set
			{
				if (this.isAppIdentifierMismatch != value)
				{
					this.isAppIdentifierMismatch = value;
					RaisePropertyChanged("IsAppIdentifierMismatch");
				}
			}
		}

		private bool IsCodeSigningValid
		{
			get
			{
				return this.isCodeSigningValid;
			}

			set
			{
				if (this.isCodeSigningValid != value)
				{
					this.isCodeSigningValid = value;
					// Makes bound controls query the command's can-execute delegate again, which
					// reads this flag.
					this.navigateToBuildPageCommand.RaiseCanExecuteChanged();
				}
			}
		}

		public ICommand NavigateToBuildPageCommand
		{
			get
			{
				return this.navigateToBuildPageCommand;
			}
		}

		public iOSCodesigningPageViewModel()
		{
			// The command is disabled until a validation sets IsCodeSigningValid to true.
			this.navigateToBuildPageCommand = new DelegateCommand(() => this.NavigateToBuildPage(), () => IsCodeSigningValid);
		}

		/// <summary>
		/// MEF calls this after both imports are set, and every line below depends on them.
		/// </summary>
		public async void OnImportsSatisfied()
		{
			var context = DeploymentContextProvider.Context;
			ApplicationIdentifier = context.GetApplicationIdentifier(Platform);
			iOSDeploymentHelper.Initialize(context);
			CodesigningView = iOSDeploymentHelper.CodesigningOptionsView;

			// The first validation starts before the handler is attached; the command stays
			// disabled until the result arrives.
			var firstValidation = ValidateCodeSigning();

			// If two validations overlap, whichever finishes last decides the final
			// IsCodeSigningValid and IsAppIdentifierMismatch.
			iOSDeploymentHelper.CanDeployChanged += async (s, _) => await ValidateCodeSigning();

			await firstValidation;
		}

		/// <summary>
		/// The page counts as invalid until the validation succeeds, so a failed validation does
		/// not leave an earlier valid state behind; the failure reaches the awaiting caller.
		/// </summary>
		private async Task ValidateCodeSigning()
		{
			IsCodeSigningValid = false;
			var validationResult = await this.iOSDeploymentHelper.ValidateDeployment();
			IsCodeSigningValid = validationResult.IsSuccessful;
			// Updated only after the await, so the mismatch warning keeps its previous value while
			// a validation is running.
			IsAppIdentifierMismatch = validationResult.IsAppIdentifierMismatch();
		}

		private async Task NavigateToBuildPage()
		{
			// With ConfigureAwait(false), RaiseNavigationRequest and so the NavigationRequested
			// handlers need not run on the original synchronization context.
			await ExecuteBusyActionAsync(this.ConfigureBuildAsync).ConfigureAwait(false);
			RaiseNavigationRequest();
		}

		private void RaiseNavigationRequest()
		{
			EventHandler<NavigationEventArgs> nr = this.NavigationRequested;
			if (nr != null)
			{
				// Hands on the same BuildRequestData object, which ConfigureBuildAsync has just
				// filled in, including ProvisionType.
				var args = new NavigationEventArgs("BuildWizardiOSBuildPage", this.buildRequestData);

				nr(this, args);
			}
		}

		public void OnNavigating(object data)
		{
			// A null value is stored as is, while an object of any other type makes the cast throw
			// InvalidCastException.
			this.buildRequestData = (BuildRequestData)data;
		}

		private async Task ConfigureBuildAsync()
		{
			await this.iOSDeploymentHelper.ConfigureBuild(this.buildRequestData);
			var iOSCodesigningOptionsViewModel = this.iOSDeploymentHelper.iOSCodesigningOptionsViewModel;
			// Requires a selected provision in the helper's options view model and stores the enum
			// name as text, for example ProvisionType.Enterprise becomes "Enterprise".
			this.buildRequestData.Properties["ProvisionType"] = iOSCodesigningOptionsViewModel.SelectedItem.ProvisionType.ToString();
		}
	}
}
