/*
 * Backs the App Store build step for iOS, which gates the build command on code-signing
 * validation. Once composition supplies the imports, it fixes the list of allowed provision types
 * and reads the application identifier from the deployment context. It then sets up the shared iOS
 * deployment helper with a filter for those types, shows the helper's code-signing view and starts
 * a validation. Each validation result sets whether building is allowed and whether an app
 * identifier mismatch is reported. The helper's CanDeployChanged event triggers a new validation.
 * When a build starts, the base request is created and the helper configures it before it is
 * returned.
 */
namespace Telerik.BlackDragon.Client.Mobile.Publish.ViewModels
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Linq;
	using System.Threading.Tasks;
    using Mobile.Deployment;
	using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
	using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.Publish;
	using Telerik.BlackDragon.Client.Mobile.Extensions;
	using Telerik.BlackDragon.Client.Mobile.iOS;
	using Telerik.BlackDragon.Client.Mobile.iOS.Deployment;
	using Telerik.BlackDragon.Client.Mobile.iOS.Services;
	using Telerik.BlackDragon.Client.Mobile.iOS.ViewModels.Publish;
	using Telerik.BlackDragon.Client.Services;
	using Telerik.BlackDragon.Common.Data;
	using Telerik.BlackDragon.Common.Data.MobileService;
	using Telerik.BlackDragon.Common.Helpers;

	[Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class PublishAppStoreViewModel : PublishViewModelBase, IPartImportsSatisfiedNotification
    {
        private string appIdentifier;

        /// <summary>
        /// Backs IsAppIdentifierMismatch; true means the latest validation reported a mismatch.
        /// </summary>
        private bool isProvisionAppIdMatch;

        /// <summary>
        /// Stays false until the first validation finishes, so building is disabled at first.
        /// </summary>
        private bool isCodeSigningValidate;

        private object codesigningView;

        /// <summary>
        /// Materialised with ToArray so the numbering from GetAllowedProvisions is fixed once; the
        /// provision predicate reads this list each time it runs.
        /// </summary>
        public IEnumerable<ProvisionViewModel> AllowedProvisions { get; private set; }

        [Import]
        internal IDeveloperProfileMatcher DeveloperProfileMatcher { get; set; }

        [Import]
        internal IMobileProvisionStoreService MobileProvisionStoreService { get; set; }

        [Import]
        public ICryptographicIdentityStoreService CryptographicIdentityStoreService { get; set; }

        [Import]
        public iOSDeploymentHelper iOSDeploymentHelper { get; set; }

        [Import]
        public IContextProvider<Deployment.IDeploymentContext> DeploymentContextProvider { get; set; }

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
                    this.RaisePropertyChanged("CodesigningView");
                }
            }
        }

        public string AppIdentifier
        {
            get
            {
                return this.appIdentifier;
            }

            set
            {
                if (this.appIdentifier != value)
                {
                    this.appIdentifier = value;
                    this.RaisePropertyChanged("AppIdentifier");
                }
            }
        }

        public bool IsAppIdentifierMismatch
        {
            get
            {
                return this.isProvisionAppIdMatch;
            }

            set
            {
                if (this.isProvisionAppIdMatch != value)
                {
                    this.isProvisionAppIdMatch = value;
                    this.RaisePropertyChanged("IsAppIdentifierMismatch");
                }
            }
        }

        protected override DevicePlatform Platform
        {
            get { return DevicePlatform.iOS; }
        }

        protected override string NextPageIdentifier
        {
            get { return "PublishWizardAppStoreDownloadPage"; }
        }

        private bool IsCodeSigningValid
        {
            get
            {
                return this.isCodeSigningValidate;
            }

            set
            {
                if (this.isCodeSigningValidate != value)
                {
                    this.isCodeSigningValidate = value;
                    // The build command re-queries CanBuild, so a validation result turns the
                    // button on or off.
                    this.BuildCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Always true in this class; subclasses can override it.
        /// </summary>
        public virtual bool ShowUploadHint
        {
            get
            {
                return true;
            }
        }

        public void OnImportsSatisfied()
        {
            // This must run before the helper is set up, because the predicate built there reads
            // AllowedProvisions.
            this.AllowedProvisions = this.GetAllowedProvisions().ToArray();
            var deploymentContext = this.DeploymentContextProvider.Context;
            this.AppIdentifier = deploymentContext.GetApplicationIdentifier(this.Platform);
            this.InitializeDeploymentHelper(deploymentContext);
            this.CodesigningView = this.iOSDeploymentHelper.CodesigningOptionsView;
            // Started without awaiting; its result updates the flags when validation completes.
            this.ValidateCodeSigning();
        }

        protected virtual IEnumerable<ProvisionViewModel> GetAllowedProvisions()
        {
            // The counter is captured by the lazy Select. If three values remain after dropping
            // Unknown, one enumeration numbers them 1, 2, 3, and a second enumeration would
            // continue at 4, 5, 6.
            int index = 1;

            var allowedProvisions =
                EnumHelper.GetValues<ProvisionType>()
                    .Where(p => p != ProvisionType.Unknown)
                    .Select(p => new ProvisionViewModel(p, index++));

            return allowedProvisions;
        }

        private void InitializeDeploymentHelper(IDeploymentContext deploymentContext)
        {
            // A provision passes only if its type is among the allowed ones, so a provision of
            // Unknown type never does.
            Func<Provision, bool> provisionPredicate = p => this.AllowedProvisions.Any(x => x.ProvisionType == p.ProvisionType);
            this.iOSDeploymentHelper.Initialize(deploymentContext, provisionPredicate);
            // Re-runs validation whenever the helper reports that its ability to deploy changed,
            // keeping the build command in step.
            this.iOSDeploymentHelper.CanDeployChanged += (s, e) => this.ValidateCodeSigning();
        }

        private async Task ValidateCodeSigning()
        {
            DeviceDeploymentValidationResult result = await this.iOSDeploymentHelper.ValidateDeployment();
            this.IsCodeSigningValid = result.IsSuccessful;
            this.IsAppIdentifierMismatch = result.IsAppIdentifierMismatch();
        }

        protected override bool CanBuild()
        {
            // Both conditions are required, so a running build blocks another even while signing
            // is valid.
            return this.IsCodeSigningValid && !this.IsBusy;
        }

        protected override async Task<BuildRequestData> GetBuildRequestDataAsync()
        {
            var buildRequestData = this.CreateBuildRequest();

            // The helper adds its iOS signing settings to the request before it goes back to the
            // base class.
            await this.iOSDeploymentHelper.ConfigureBuild(buildRequestData);

            return buildRequestData;
        }
    }
}
